/*
 * Modes that decide how an incoming navigation request is handled. It can be cancelled, blocked,
 * or replaced depending on whether the target matches. There are also standard, custom and
 * origin-specific cases.
 */
using Autofac;
using Telnezo.Common.ViewModels;
using Telnezo.Common.ViewModels.Base;

namespace Telnezo.Model
{
    public enum NavigationBehaviour
    {
        //导航事件被取消
        None,
        //阻止所有导航事件的发生
        Blocking,
        //只允许发送同样的导航事件
        Replacing,
        //阻止不同的导航事件，允许发送页面ID改变的相同事件。例如从viewertile到viewertile，要发送给不同的视频，这种情况是被允许的。
        BlockChangeReplaceSame, 
        //阻止如果页面ID相同的导航事件，但是允许发送不同的导航事件。这个情况发生在，你想从strem返回播放器，是可以的。
        BlockSameReplaceChange,
        Standard,
        Custom,
        ComeFromMovieDetail,
        ComeFromMovieDetailAndContributor,
        ComeFromProfileSummary
    }
}
