using velneNex.Umbrella;
using velneNex.Umbrella.Services.Contract;
using System;
using System.Reactive;

namespace Valraria.Client.Contracts
{
    /// <summary>
    /// Application local settings.
    /// </summary>
    public interface IApplicationSettings
    {
        /// <summary>
        /// Gets the authentification token.
        /// </summary>
        IObservable<string> AuthentificationToken { get; }
        /// <summary>
        /// Defines the authentification token.
        /// </summary>
        /// <param name="authentificationToken">Authentification token.</param>
        IAsyncValue<Unit> SetAuthentificationToken(string authentificationToken);

        /// <summary>
        /// Gets the authentificaiton token secret.
        /// </summary>
        IObservable<string> AuthentificationTokenSecret { get; }
        /// <summary>
        /// Sets the authentification token secret.
        /// </summary>
        /// <param name="authentificationTokenSecret">Token secret.</param>
        IAsyncValue<Unit> SetAuthentificationTokenSecret(string authentificationTokenSecret);
    }
}
