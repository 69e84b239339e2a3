/*
 * Flags that pick which movies to return; the capitalized members are aliases that share the
 * numbers of the lowercase members.
 */
using System;

namespace Telnezo.Common.Enums
{
    //返回movies的条件标志
    [Flags]
    public enum MoviesCriteria:int
    {
        all=0,            //所有的视频
        trending = 1,     //趋势视频
        feeds = 2,        //最新的待更新的视频
        likes = 3,        //点赞过的视频
        selectedUserMovies=5,   //特定用户的视频
        Feed = feeds,
        Popular = trending,
        Movie = selectedUserMovies,
    }
}
