/*
 * Runs the optional finish callback and then calls Next on the given SerialProcessPool.
 */
using System;

namespace GreatBattle
{
    public class SerialProcess
    {
        public Action<SerialProcess> process;
        public Action finish;

        public void Finish(SerialProcessPool pool)
        {
            if (finish != null)
            {
                finish();
            }
            pool.Next();
        }
    }
}
