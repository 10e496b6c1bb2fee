/*
 * Runs a frame-stepped attack script for an owner of type T. The update callback is called once
 * per Update with the owner, the pattern, the frame counter t and the current state, and it
 * returns true when the script is finished. StartPattern must be called before UpdatePattern does
 * anything, because a new pattern starts in the dead state.
 */
using System;
using System.Collections.Generic;

namespace LanneRia
{
    public class AttackPattern<T>
    {
        public int t;
        public AtkPatternState state;
        public Dictionary<string, int> vars;
        public bool interrupted;
        public Func<T, AttackPattern<T>, int, AtkPatternState, bool> update;

        public AttackPattern(Func<T, AttackPattern<T>, int, AtkPatternState, bool> f)
        {
            update = f;
            state = AtkPatternState.dead;
            t = 0;
            vars = new Dictionary<string, int>();
        }


        //----------------------------------------------------------------------------------------------

        public static void StartPattern(AttackPattern<T> p)
        {
            p.Start();
        }

        public static void UpdatePattern(T tit, AttackPattern<T> p)
        {
            p.Update(tit);
        }

        public static void StopPattern(T tit, AttackPattern<T> p)
        {
            p.Stop(tit);
        }

        //----------------------------------------------------------------------------------------------

        private void Start()
        {
            state = AtkPatternState.initialize;
            interrupted = false;
            t = 0;
            vars.Clear();
        }

        private void Update(T tit)
        {
            if (state == AtkPatternState.update || state == AtkPatternState.initialize)
            {
                bool ended = update.Invoke(tit, this, t, state);
                // The first call after Start sees initialize, so the callback can set up vars
                // once; every later call sees update.
                if (state == AtkPatternState.initialize)
                {
                    state = AtkPatternState.update;
                }

                if (ended)
                {
                    // A finishing script gets one more callback with ended before the pattern goes
                    // dead, and t is still incremented below.
                    Stop(tit, true);
                }
                t++;
            }
        }

        private void Stop(T tit, bool forceStop = false)
        {
            if (state == AtkPatternState.update || state == AtkPatternState.initialize || forceStop)
            {
                update.Invoke(tit, this, t, AtkPatternState.ended);
                state = AtkPatternState.dead;
            }
        }
    }
}
