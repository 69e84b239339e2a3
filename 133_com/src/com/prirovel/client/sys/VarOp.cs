/*
 * Holds an integer that is either a fixed value or driven by a spline, and evaluates it against
 * app time shifted by the onscreen time. Setting a plain value drops the spline. Setting a new
 * spline first samples the current value and blends it, with a second evaluation output, into the
 * new spline's start. getAnimation yields the spline's timeline or a zero-length animation to the
 * constant.
 */
using System;
using System.Windows.Media.Animation;
using com.prirovel.client.sys.task;

namespace com.prirovel.client.sys {

    public class VarOp : Var {

        public int x;
        public SysSpline s;
        public Storyboard sb;
        public bool  changed;
        int onscrtime;
        public bool  needsanim;


        public VarOp(int x0) {
            this.x = x0;
        }


        public int  getValue() {
            if (s == null) {
                return x;
            }

            return  getValueAtTime(BasicSchedule.AppTime());
        }


        public int  onscreenTime {
            
            get {return onscrtime;}
            set {onscrtime = value;}
        }


        public bool  needsAnimation {
            
            get {return needsanim;}
            set {needsanim = value;}
        }


        public bool  hasChanged {
            
            get {return changed;}
            set {changed = value;}
        }


        public int  getValueAtTime(int t) {
            lock (this) {
                if (s != null) {
                    int b;
                    // A non-positive onscreen time samples the spline at 0; otherwise t becomes
                    // relative, e.g. t=1500 with onscrtime=1000 evaluates at 500.
                    t = onscrtime > 0 ? t - onscrtime : 0;
                    return  s.eval(t, out b);
                } else {
                    return x;
                }
            }
        }
        
        public void  setValueAtTime(int t, int newx) {
            lock (this)
            {
                this.x  = newx;
                this.s  = null;
                onscrtime = 0;
            }
        }


        public void  setValueAtTime(int t, SysSpline newspline) {
            lock (this) {
                int d2 = 0;
                // With no current spline, x is kept and d2 stays 0, so the new spline blends from
                // x with 0.
                x = (s != null) ? s.eval(onscrtime > 0 ? t - onscrtime : 0, out d2) : x;
                if (newspline!=null) {
                    newspline.blendInitialValue(x, d2);
                }

                s = newspline;
                // A null spline keeps the sampled value as the constant.
                x = (s != null) ? s.x0 : x;
                onscrtime = 0;
            }
        }


        public Timeline  getAnimation() {
            lock (this) {
                if (s == null) {
                    return  getConstantAnimation(x);
                }

                return  s.getAnimation();
            }
        }


        /// <summary>
        /// Zero begin time and duration make the animation jump straight to x.
        /// </summary>
        Timeline getConstantAnimation(int x) {
            var ca = new DoubleAnimation();
            ca.BeginTime = new TimeSpan(0);
            ca.Duration  = new TimeSpan(0);
            ca.To        = x;
            return ca;
        }
    }
}
