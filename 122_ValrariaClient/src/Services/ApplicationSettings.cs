using System;
using System.Reactive;
using velneNex.Umbrella;
using velneNex.Umbrella.Services.Contract.Settings;
using Valraria.Client.Contracts;

namespace Valraria.Client.Services
{
    /// <summary>
    /// The user's token and secret, kept by the settings service (so the agent reads what the app
    /// stored); null when nobody is signed in.
    /// </summary>
    public class ApplicationSettings : IApplicationSettings
    {
        private const string TokenKey = "AuthentificationToken";
        private const string TokenSecretKey = "AuthentificationTokenSecret";
        private readonly ISettingsService<string> _settings;

        public ApplicationSettings(ISettingsService<string> settings)
        {
            _settings = settings;
        }

        public IObservable<string> AuthentificationToken
        {
            get { return _settings.GetValue<string>(TokenKey, (Func<string>)null); }
        }

        public IAsyncValue<Unit> SetAuthentificationToken(string authentificationToken)
        {
            return _settings.SetValue(TokenKey, authentificationToken);
        }

        public IObservable<string> AuthentificationTokenSecret
        {
            get { return _settings.GetValue<string>(TokenSecretKey, (Func<string>)null); }
        }

        public IAsyncValue<Unit> SetAuthentificationTokenSecret(string authentificationTokenSecret)
        {
            return _settings.SetValue(TokenSecretKey, authentificationTokenSecret);
        }
    }
}
