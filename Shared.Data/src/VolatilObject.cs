/*
 * Holds one value with an expiry window in milliseconds. The clock starts at construction and
 * restarts on each assignment to Value. Reading Value does not restart it and still returns the
 * value after expiry.
 */
using System;

namespace Shared.Data
{
    public class VolatilObject
    {
        DateTime dateTimeLast = DateTime.Now;
        long periodToExpire;
        object _value;
        public VolatilObject(int millisec)
        {
            this.periodToExpire = millisec;
        }

        public object Value {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                dateTimeLast = DateTime.Now;
            }
        }

        public bool IsExpired
        {
            get
            {
                // The comparison is strictly greater. With a 500 ms window, exactly 500 ms after
                // the last set is still fresh and 501 ms is expired.
                if(DateTime.Now.Subtract(dateTimeLast).TotalMilliseconds > this.periodToExpire)
                {
                    return true;
                }
                return false;
            }
        }
        
    }
}
