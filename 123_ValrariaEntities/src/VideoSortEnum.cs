/*
 * Defines video sort orders and turns each into the lowercase snake_case string used as a query
 * value.
 */
namespace Valraria.Entities
{
    /// <summary>
    /// Members are numbered from zero in declaration order, so Default is 0.
    /// </summary>
    public enum VideoSortEnum
    {
        Default,
        Newest,
        Oldest,
        MostPlayed,
        MostCommented,
        MostLiked
    }

    public static class VideoSortEnumExtensions
    {
        /// <summary>
        /// Every named member maps to its own string; Default, and any other integer cast to the
        /// enum, yields "default".
        /// </summary>
        public static string ToQueryValue(this VideoSortEnum value)
        {
            switch (value)
            {
                case VideoSortEnum.MostLiked:
                    return "most_liked";

                case VideoSortEnum.MostPlayed:
                    return "most_played";

                case VideoSortEnum.Oldest:
                    return "oldest";

                case VideoSortEnum.Newest:
                    return "newest";

                case VideoSortEnum.MostCommented:
                    return "most_commented";

                case VideoSortEnum.Default:
                default:
                    return "default";
            }
        }
    }
}
