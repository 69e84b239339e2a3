/*
 * Handles sign-in, Facebook sign-in, sign-up and sign-out against the Telnezo API client held by
 * TelnezoClientFactory. Each entry point first awaits InitializeAsync, checks that client
 * operations are available, then calls the API. On success it stores the returned user card on the
 * factory (and, for logins, in transient state) and initializes configuration. Failures are shown
 * to the user through message boxes. Sign-in, sign-up and sign-out events go to the Mixpanel
 * service, and the last user name is kept in the isolated storage cache under "storedUserName".
 */
using GalaSoft.MvvmLight.Messaging;
using GoogleAnalytics;
using Newtonsoft.Json.Linq;
using Telnezo.Api;
using Telnezo.Api.Cache;
using Telnezo.Api.Model;
using Telnezo.Api.Response;
using Telnezo.Api.Response.StatusCodes;
using Telnezo.Common.Controllers;
using Telnezo.Common.ServicesDefinition.Configuration;
using Telnezo.Common.ServicesDefinition.IsolatedStorage;
using Telnezo.Common.ServicesDefinition.Login;
using Telnezo.Common.ServicesDefinition.Navigation;
using Telnezo.Common.Tracking;
using Telnezo.Model.Messages;
using Telnezo.Resources;
using Telnezo.Services.FacebookService;
using Telnezo.Services.MixPanel;
using Telnezo.ViewModels.Base;
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telnezo.Services.Login
{
  public class LoginService : ILoginService
  {
    /// <summary>
    /// All collaborators arrive through the constructor; the methods below reach the API client
    /// through the static TelnezoClientFactory.
    /// </summary>
    public LoginService( ITransientStateService transientStateService, INavigationService navService, IIsolatedStorageService storageService, IConfigurationService configurationService, IFacebookService facebookService, IMixpanelService mixService )
    {
      this.transientStateService = transientStateService;
      this.navService = navService;
      this.storageService = storageService;
      this.configurationService = configurationService;
      this.facebookService = facebookService;
      this.mixService = mixService;
    }

    /// <summary>
    /// Resolves to false only when the stored session verifies and configuration is initialized;
    /// any other outcome resolves to true.
    /// </summary>
    public async Task<bool> AutoLogin()
    {
      await TelnezoClientFactory.InitializeAsync();

      var client = TelnezoClientFactory.Client;
      // With the client unavailable, this returns true straight away and shows nothing, unlike
      // Login, which navigates to the no-connection page.
      if ( !client.AreOperationsAvailable )
      {
        return true;
      }

      var response = await client.VerifyUser();

      // A null response also returns true without a message.
      if ( response == null )
      {
        return true;
      }

      if ( !response.IsSuccess )
      {
        ResponseHandler( response.Reason );
        return true;
      }

      TelnezoClientFactory.CurrentUserCard = response.Value;
      this.transientStateService.Save( AppResources.UserCardKey, response.Value );

      await configurationService.Initialize();
      return false;
    }

    /// <summary>
    /// Maps a verify status code to localized text under the login title; any code not listed falls
    /// through the switch without assigning text, and the box is still shown.
    /// </summary>
    private void ResponseHandler( VerifyUserStatusCodes statusCode )
    {
      var content = string.Empty;
      switch ( statusCode )
      {
        case VerifyUserStatusCodes.BadRequest:
          content = AppResources.LoginErrorMissingNamePassword;
          break;
        case VerifyUserStatusCodes.UserNotFound:
          content = AppResources.LoginErrorUserNotFound;
          break;
        case VerifyUserStatusCodes.InvalidPassword:
          content = AppResources.LoginErrorWrongPassword;
          break;
      }

      MessageBox.Show( content, AppResources.LoginPageTitleText, MessageBoxButton.OK );
    }

    public async Task<bool> Login( string user, string password )
    {
      // Blank or whitespace-only input is rejected before the client is initialized, so no network
      // call is made.
      if ( string.IsNullOrWhiteSpace( user ) ||
          string.IsNullOrWhiteSpace( password ) )
      {
        this.ResponseHandler( VerifyUserStatusCodes.BadRequest );
        return false;
      }

      await TelnezoClientFactory.InitializeAsync();

      var client = TelnezoClientFactory.Client;
      if ( !client.AreOperationsAvailable )
      {
        this.navService.NavigateToNoConnection();
        return false;
      }

      var response = await client.VerifyUser( user, password );

      // The card is placed on the factory and in transient state before configuration is
      // initialized; the user name is cached so it can be read back later.
      if ( response.IsSuccess )
      {
        TelnezoClientFactory.CurrentUserCard = response.Value;
        this.transientStateService.Save( AppResources.UserCardKey,
            response.Value );

        await IsolatedStorageCacheProvider.Add(
            "storedUserName", user );

        await configurationService.Initialize();
        return true;
      }
      this.ResponseHandler( response.Reason );
      return false;
    }

    public async Task<bool> LoginFacebook( string userId, string token,
        DateTime expiryDate )
    {
      await TelnezoClientFactory.InitializeAsync();

      var client = TelnezoClientFactory.Client;
      if ( !client.AreOperationsAvailable )
      {
        this.navService.NavigateToNoConnection();
        return false;
      }

      // The last argument is passed as true on every call from here.
      var response = await client.VerifyFacebookUser( userId, token,
          expiryDate, true );

      if ( response.IsSuccess )
      {
        TelnezoClientFactory.CurrentUserCard = response.Value;
        // Resolves the transient state service from the locator instead of using the injected
        // field, which this local hides.
        var transientStateService = VMLocator.Instance.Resolve<ITransientStateService>();
        transientStateService.Save( AppResources.UserCardKey, response.Value );

        await configurationService.Initialize();

        var mixData = new Dictionary<string, object>();
        mixData.Add( "User Id", response.Value.Id );
        mixData.Add( "Is Facebook User", true );

        await mixService.SendEvent( "Signed In", mixData );

        return true;
      }

      // The generic Facebook error is shown unless the error object carries code 11000, which
      // selects the user-exists text instead.
      var content = AppResources.FacebookErrorText;
      if ( response.ErrorObject != null )
      {
        if ( response.ErrorObject["error"]["code"].Value<int>() == 11000 )
        {
          content = AppResources.FacebookUserExistsText;
        }
      }
      MessageBox.Show( content );
      return false;
    }

    /// <summary>
    /// Reads CurrentUserCard.Id first, so this expects a signed-in user; phone state, the cached
    /// user name and Facebook state are cleared before the client is reset.
    /// </summary>
    public async Task Logout()
    {
      var mixData = new Dictionary<string, object>();
      mixData.Add( "User Id", TelnezoClientFactory.CurrentUserCard.Id );
      await mixService.SendEvent( "Signed Out", mixData );

      VMLocator.Instance.Resolve<ITransientStateService>()
          .ClearPhoneState();

      IsolatedStorageCacheProvider.Delete( "storedUserName" );
      facebookService.Reset();
      
      // The client is captured before Reset, so LogoutUser goes through the instance that was in
      // use before the reset.
      var client = TelnezoClientFactory.Client;
      TelnezoClientFactory.Reset();
      await client.LogoutUser();
    }

    public async Task<bool> CreateUser( string userName, string password,
        string email )
    {
      await TelnezoClientFactory.InitializeAsync();

      var client = TelnezoClientFactory.Client;
      if ( !client.AreOperationsAvailable )
      {
        this.navService.NavigateToNoConnection();
        return false;
      }

      var response = await client.CreateUser( userName, password,
          email );

      // A null response returns false with no message shown.
      if ( response == null )
      {
        return false;
      }

      if ( !response.IsSuccess )
      {
        this.HandleResponseMessage( response.Reason );
        return false;
      }

      // On success the user name is cached and a greeting is shown. CurrentUserCard is then set
      // from response.UserCard, but unlike the login methods, this path does not save the card to
      // transient state or initialize configuration.
      await IsolatedStorageCacheProvider.Add(
          "storedUserName", userName );

      MessageBox.Show(
          string.Format( AppResources.RegisterOK,
              response.UserCard.DisplayName ),
          AppResources.RegisterPageTitleText, MessageBoxButton.OK );

      var mixData = new Dictionary<string, object>();
      mixData.Add( "Is Facebook User", false );

      TelnezoClientFactory.CurrentUserCard = response.UserCard;
      await mixService.SendEvent( "Signed Up", mixData );

      return true;
    }

    /// <summary>
    /// Starts from the unknown-error text, so any status code not matched below still yields a
    /// message.
    /// </summary>
    private void HandleResponseMessage( CreateUserStatusCodes statusCode )
    {
      var content = AppResources.UnknownErrorRegisteringUser;
      switch ( statusCode )
      {
        case CreateUserStatusCodes.BadRequest:
          content = AppResources.MissingNameEmailOrPasswordText;
          break;
        case CreateUserStatusCodes.UserExists:
          content = AppResources.DuplicateNameOrEmailText;
          break;
      }

      MessageBox.Show( content, AppResources.RegisterPageTitleText, MessageBoxButton.OK );
    }

    /// <summary>
    /// Set once in the constructor and not reassigned.
    /// </summary>
    private ITransientStateService transientStateService;
    private INavigationService navService;
    private IIsolatedStorageService storageService;
    private IConfigurationService configurationService;
    private IFacebookService facebookService;
    private IMixpanelService mixService;
  }
}
