using System;

namespace Dandara.Rumble
{
    public class ThreadSafeRandom
    {
        [ThreadStatic]
        static Random _local;

        public ThreadSafeRandom()
        {
            if (_local == null)
            {
                _local = new Random(GetGlobal());
            }
        }

        private static readonly Random _global = new Random();
        private static int GetGlobal()
        {
            // System.Random is not thread safe, so draws from the shared seed source are
            // serialized.
            lock (_global)
            {
                return _global.Next();
            }
        }

        public int Next()
        {
            // A thread other than the constructing one gets its own generator on first use.
            if (_local == null)
            {
                _local = new Random(GetGlobal());
            }
            return _local.Next();
        }

		/// <summary>
		/// Lerps by Next()/int.MaxValue, in [0, 1), e.g. Range(2, 4) with half of int.MaxValue
		/// gives 3; equal bounds return min directly.
		/// </summary>
		public float Range(float min, float max)
		{
			if(_local != null)
			{
                if (min != max)
                {
                    return UnityEngine.Mathf.Lerp(min, max, Next() / (float)int.MaxValue);
                }
                else
                {
                    return min;
                }
            }
			else
			{
                // The engine's random is main-thread only, so this thread gets its own generator.
                _local = new Random(GetGlobal());
                return Range(min, max);
            }
		}

    }
}
