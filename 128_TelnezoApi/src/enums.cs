using System;
using System.Diagnostics.CodeAnalysis;

namespace Telnezo.Api
{
    /// <summary>
    /// Members carry no explicit values, so each one's number is its position, starting at 0;
    /// inserting or reordering shifts every later value.
    /// </summary>
    public enum ActivityTypes
    {
        COMMENT,
        FAILEDSOURCE,
        FOLLOWED,
        LIKEDMOVIE,
        MOVIE,
        UPLOAD,
        WASCOMMENTEDON,
        NEWFOLLOWER,
        SHARED,
        MOVIEWASLIKED,
        WASSHARED,
        Recording,
    }

    /// <summary>
    /// Movie types.
    /// </summary>
    public enum MovieKind
    {
        /// <summary>
        /// Standard.
        /// </summary>
        AUTO,
        /// <summary>
        /// Remix. Uses KSource and/or FBSources.
        /// </summary>
        REMIX,
        /// <summary>
        /// Edit. Uses original cliops and clip trims only.
        /// </summary>
        EDIT,
        /// <summary>
        /// The movies a profile shows to watch: all of the user's kinds.
        /// </summary>
        Watch,
        Original = AUTO,
    }

    /// <summary>
    /// Values are single bits so scopes can be combined; EVENT | NEARBY is 5.
    /// </summary>
    [Flags]
    public enum MovieScope
    {
        EVENT = 1,
        USER = 2,
        NEARBY = 4,
        TAGS = 8,
    }

    public enum NearbyKind
    {
        Recording,
        Ready,
        All,
    }

    /// <summary>
    /// Ten and a hundred match CONTRIBUTORS and EVERYONE in VisibilityLevel, leaving room for
    /// levels in between.
    /// </summary>
    public enum PrivacyLevel
    {
        ContributorOnly = 10,
        All = 100,
        PRIVATE = ContributorOnly,
        PUBLIC = All,
        Everybody = All,
        Private = PRIVATE,
        Public = PUBLIC,
    }

    /// <summary>
    /// NONE is 0, so an unset value reads as no visibility.
    /// </summary>
    public enum VisibilityLevel
    {
        NONE = 0,
        CONTRIBUTORS = 10,
        EVERYONE = 100,
        Public = EVERYONE,
    }
}
