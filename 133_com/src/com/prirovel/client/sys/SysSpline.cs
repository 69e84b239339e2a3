using System;
using System.Windows.Media.Animation;
using System.Windows;

namespace com.prirovel.client.sys
{
	/* SysSpline.cs
	 *
	 * Aggregate of splines, each with duration and target value.
	 * May be de-serialized/constructed by a variety of sources.
	 * May contain splines of a variety of orders or types.
	 * May be continuous/smooth or composed of independent segments.
	 *
	 * May be used directly in an event handler to drive the computation
	 * of an animation or UI feature by elapsed apptime (from Schedule
	 * object) or it may be used as a data source for a "Timeline" object
	 * for interpolation of a WPF/Silverlight xaml visual object.
	 *
	 * The object may be viewed as a total duration and interpolation or as
	 * a sequence of splines, each with duration. It should be possible to
	 * construct SysSpline objects from either perspective, and to analyze
	 * them in either way.
	 *
	 * Constructing from the total-order approach is the natural thing to
	 * do if you're using Schedule.schedule(), which allows repeated
	 * callbacks to increment the apptime of the schedule for the next
	 * callback.
	 *
	 * Constructing from the spline (and timeline) approach is the natural
	 * thing to do when your source data is a de-serialized file of XAML or
	 * another format and you're using XamlReader to get the timeline.
	 */

	public class SysSpline {
		public int x0;
		public int nsegments;	// may be less than segment.length
		public bool loops;
		public bool cvel;		// bit: constant velocity
		public int tloop;		// == 0 if nsegments == 0
		public int xend;
		public SysSplineSegment[] segment;

		public SysSpline(int initialcapacity)
		{
			segment = new SysSplineSegment[initialcapacity];
		}

		public void setLoops(bool b)
		{
			loops = b;
		}

		public void setConstantVelocity(bool b)
		{
			cvel = b;
		}

		public void addSegment(int dt, int xend)
		{
			addSegment(new SysSplineSegment(dt, xend));
		}

		public void addSegment(int dt, int x1, int xend)
		{
			addSegment(new SysSplineSegment(dt, x1, xend));
		}

		public void addSegment(int dt, int x1, int x2, int xend)
		{
			addSegment(new SysSplineSegment(dt, x1, x2, xend));
		}

		public void addSegment(SysSplineSegment seg)
		{
			if(nsegments >= segment.Length)	{
				SysSplineSegment[] b = new SysSplineSegment[segment.Length * 3/2 + 1];
				for(int i = 0; i < nsegments; i++)
					b[i] = segment[i];
				// Grows by about 1.5x plus one, so a zero initial capacity still grows (0 -> 1 ->
				// 2 -> 4).
				segment = b;
			}
			segment[nsegments++] = seg;
			// xend and tloop always track the last segment added, so eval past the end returns the
			// final target value.
			xend = seg.x3;
			tloop += seg.dt;
		}

		public void blendInitialValue(int x0, int v0)
		{
			long dt0 = segment[0].dt;
			if(dt0 == 0)
				this.x0 = segment[0].x3;	// assume montone curves
			else {
				this.x0 = x0;
				if(cvel && segment[0].order == 4)	{
					// chained into constant velocity, fill in x1
					segment[0].x1 = x0 + (int)((v0 * dt0) / 3000);
				}
			}
		}

		public int eval(int t, out int velocityOut)
		{
            velocityOut = 0;
            // Without looping, any time at or past the total duration holds at the final value;
            // zero duration or no segments also returns xend.
            if ((!loops && t >= tloop) || tloop == 0 || nsegments == 0)
            {
                return xend;
            }
            // For a non-looping curve t is already below tloop here, so the modulo changes
            // nothing.
            t %= tloop; // either loops or represents last interval

			int i = 0;
			// The last segment is never skipped, so leftover time always lands in it.
			for(i = 0; i < nsegments - 1; i++)	{
				int dt = segment[i].dt;
				if(t < dt)
					break;
				t -= dt;
			}
			// Each segment starts where the previous one ended; the first starts at x0.
			int x1a = i != 0 ? segment[i - 1].x3 : x0;
			return segment[i].eval(x1a, t, out velocityOut);
		}

		static private void addDiscreteKeyFrame(DoubleAnimationUsingKeyFrames anmt, int t, int x)
		{
			DiscreteDoubleKeyFrame frm = new DiscreteDoubleKeyFrame();
			// Silverlight TimeSpan ticks are 100ns, so msec times 10000 gives ticks.
			frm.KeyTime = KeyTime.FromTimeSpan(new TimeSpan(((long) t) * 10000));
			frm.Value = (double) x;
			anmt.KeyFrames.Add(frm);
		}

		static private void addLinearKeyFrame(DoubleAnimationUsingKeyFrames anmt, int t, int x)
		{
			LinearDoubleKeyFrame frm = new LinearDoubleKeyFrame();
			frm.KeyTime = KeyTime.FromTimeSpan(new TimeSpan(((long) t) * 10000));
			frm.Value = (double) x;
			anmt.KeyFrames.Add(frm);
		}

		// observed number of n-1 sub-intervals to match coefficient table in SysSplineSegment.Init()
		static private int[] NUM_INTERPLOATIONS = new int[] {0, 0, 1, 5, 9};
		static private int INTPOLATION_RATE_MAX = 200;

		public Timeline getAnimation()
		{
			// implement animation object as list of events, the last of which repeats
			// keep it simple; there doesn't seem to be a straightforward object to support
			// both Linear and Spline key frames.

			DoubleAnimationUsingKeyFrames anmt = new DoubleAnimationUsingKeyFrames();
			int tthis = 0;
			int xthis = x0;	// assumes montone curves
			for(int i = 0; i < nsegments; i++)	{
				SysSplineSegment seg = segment[i];
				if(seg.dt == 0) {
					// use discrete key frame
					addDiscreteKeyFrame(anmt, tthis, seg.x3);
				}
				else {
					if(i == 0)
						addDiscreteKeyFrame(anmt, tthis, xthis);
					// Reference: INTERPOLATION_RATE_TARGET_SEC
					// 3 : 4; interpolation, value at 2/3 of total delta
					// 4 : 6; acceleration, value at 1/2 of total delta
					// 5 : 10; jerk, value at 1/3 of total delta
					int n = Math.Max(1, Math.Min(seg.dt / INTPOLATION_RATE_MAX,
									 NUM_INTERPLOATIONS[seg.order]));
					for(int j = 1; j < n; j++)	{
						int tsubthis = (seg.dt * j) / n;
						int xsubthis = seg.position(xthis, tsubthis);
						addLinearKeyFrame(anmt, tthis + tsubthis, xsubthis);
					}
					addLinearKeyFrame(anmt, tthis + seg.dt, seg.x3);
				}
				tthis += seg.dt;
				xthis = seg.x3;
			}

			// RepeatBehavior(1.0) is an iteration count of one, so a non-looping curve plays once.
			anmt.RepeatBehavior = loops ? RepeatBehavior.Forever : new RepeatBehavior(1.0);
			anmt.Duration = new TimeSpan(((long) tthis) * 10000);
			return anmt;
		}
	}
}
