using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Raldavan.Animation;
using Raldavan.Animation.Interpolator;
using Raldavan.Animation.Repeat;
using Xunit;

namespace Tests.RaldavanAnimation
{
    public class AnimationLibraryTests
    {
        private static void RunLoop() { DispatcherLoop.Current.Advance(TimeSpan.FromSeconds(2)); }

        [Fact]
        public void AnimationFadesAnElementAfterItsDelay_AndReportsCompletion()
        {
            var border = new Border { Opacity = 1 };
            int completed = 0;
            AnimationDescriptor fade = AnimationLibrary.CreateAnimation(border, EnumAnimationProperties.Opacity, null, 0.25,
                new PowerEaseOutInerpolator(), 0.5, 0.3, null, () => completed++);

            fade.Run();
            Assert.Equal(1, border.Opacity);
            RunLoop();

            Assert.Equal(0.25, border.Opacity);
            Assert.Equal(1, completed);
            Assert.Equal(AnimationState.Stopped, fade.State);
        }

        [Fact]
        public async Task ContextMovesSeveralPropertiesTogether_AndCanBeAwaited()
        {
            var transform = new CompositeTransform();
            var element = new Border { RenderTransform = new TranslateTransform() };
            var context = new AnimationContext();
            context.AddAnimations(
                AnimationLibrary.CreateAnimation(transform, EnumAnimationProperties.TranslateX, 0, 120, InterpolatorFactory.GetExpEaseOutInterpolator(3), 0, 0.4),
                AnimationLibrary.CreateAnimation(transform, EnumAnimationProperties.ScaleY, 2, 0.5, null, 0.1, 0.4),
                AnimationLibrary.CreateAnimation(element, EnumAnimationProperties.TranslateY, 40));

            Task done = context.RunAsync();
            RunLoop();
            await done.WaitAsync(TimeSpan.FromSeconds(5));

            Assert.Equal(120, transform.TranslateX);
            Assert.Equal(0.5, transform.ScaleY);
            Assert.Equal(40, ((TranslateTransform)element.RenderTransform).Y);
            Assert.Equal(AnimationState.Stopped, context.State);
        }

        [Fact]
        public void SharedInterpolatorChainEndsEachPartOnItsTarget()
        {
            var move = new TranslateTransform();
            var chain = new AnimationContextWithSharedInterpolator(new LinearInterpolator(), 0.5);
            chain.AddAnimation(AnimationLibrary.CreateAnimation(move, EnumAnimationProperties.TranslateX, 0, 100));
            chain.AddAnimation(AnimationLibrary.CreateAnimation(move, EnumAnimationProperties.TranslateY, 0, 50));
            chain.Run();
            RunLoop();

            Assert.Equal(100, move.X);
            Assert.Equal(50, move.Y);
            Assert.Throws<ArgumentException>(() => new AnimationContextWithSharedInterpolator(new LinearInterpolator(), 1).Run());
        }

        [Fact]
        public void StoppingChoosesTheValueLeftOnTheTarget()
        {
            var border = new Border();
            int completed = 0;
            AnimationDescriptor fade = AnimationLibrary.CreateAnimation(border, EnumAnimationProperties.Opacity, 0.8, 0.2, null, 0, 1, null, () => completed++);

            fade.Run(false);
            Assert.Equal(0.2, border.Opacity);
            Assert.Throws<Exception>(() => fade.Stop(AnimationStopBehavior.ReachEndValue | AnimationStopBehavior.ResetStartValue));
            fade.Stop(AnimationStopBehavior.ResetStartValue);
            Assert.Equal(0.8, border.Opacity);
            Assert.Equal(0, completed);
            RunLoop();
            Assert.Equal(0, completed);

            fade.Run(false);
            fade.Stop(AnimationStopBehavior.StopAndKeepValue | AnimationStopBehavior.FireCompleted);
            Assert.Equal(0.2, border.Opacity);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void AnAnimationStoppedEarlyAndRunAgain_ReportsItsCompletionOnce()
        {
            var border = new Border { Opacity = 1 };
            int completed = 0;
            AnimationDescriptor fade = AnimationLibrary.CreateAnimation(border, EnumAnimationProperties.Opacity, 1, 0.5, null, 0, 0.3, null, () => completed++);

            fade.Run(false);
            fade.Stop(AnimationStopBehavior.StopAndKeepValue);
            fade.Run(false);
            RunLoop();

            Assert.Equal(0.5, border.Opacity);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void OnlyAStartedAnimationPauses_AndOnlyAPausedOneResumes()
        {
            var fade = AnimationLibrary.CreateAnimation(new Border(), EnumAnimationProperties.Opacity, 0.5);
            fade.Pause();
            fade.Resume();
            Assert.NotEqual(AnimationState.Paused, fade.State);

            fade.Run();
            fade.Pause();
            Assert.Equal(AnimationState.Paused, fade.State);
            fade.Resume();
            Assert.Equal(AnimationState.Running, fade.State);
            RunLoop();
        }

        [Fact]
        public void TargetsWithoutTheAnimatedTransformAreRefused()
        {
            Assert.Throws<Exception>(() => AnimationLibrary.CreateAnimation(new Border(), EnumAnimationProperties.ScaleX, 2).Run());
            Assert.Throws<NotSupportedException>(() => AnimationLibrary.CreateAnimation(new Border { RenderTransform = new RotateTransform() }, EnumAnimationProperties.TranslateX, 2).Run());
            Assert.Throws<NotSupportedException>(() => AnimationLibrary.CreateAnimation(new SolidColorBrush(), EnumAnimationProperties.RotateZ, 2).Run());
            Assert.Throws<Exception>(() => AnimationLibrary.CreateAnimation(null, EnumAnimationProperties.Opacity, 2).Run());
        }

        [Fact]
        public void AnimationsOnOneTargetMustShareTheirRepeat()
        {
            var transform = new CompositeTransform();
            var context = new AnimationContext();
            context.AddAnimations(
                AnimationLibrary.CreateAnimation(transform, EnumAnimationProperties.TranslateX, 0, 10, null, 0, 1, new CountRepeat(2)),
                AnimationLibrary.CreateAnimation(transform, EnumAnimationProperties.TranslateX, 10, 20, null, 1, 1, new CountRepeat(3)));
            Assert.Throws<ArgumentException>(() => context.Run());
        }

        [Fact]
        public void InterpolatorsInvertTheirCurve_AndArePooledByKind()
        {
            var linear = new LinearInterpolator();
            foreach (double t in new[] { 0.0, 0.3, 0.5, 0.9 })
                Assert.Equal(t, linear.GetNormalizedTime(linear.GetInterpolatedValue(t)), 6);
            Assert.Equal(-1, new PowerEaseInInterpolator().GetNormalizedTime(0.5));

            Assert.Same(InterpolatorFactory.GetPowerEaseInInterpolator(2), InterpolatorFactory.GetPowerEaseInInterpolator(2));
            Assert.NotSame(InterpolatorFactory.GetPowerEaseInInterpolator(2), InterpolatorFactory.GetPowerEaseInInterpolator(3));
            Assert.Equal(0.25, InterpolatorFactory.GetPowerEaseInInterpolator(2).GetInterpolatedValue(0.5), 6);
        }
    }
}
