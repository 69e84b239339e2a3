/*
 * Wraps an Intent built from a sync action name and adds typed extras to it through chained
 * setSyncParameter calls. Each of those calls returns the same SyncIntent, so a whole parameter
 * set can be written as one expression. Every setter, and setAction, does nothing when mIntent is
 * null. Callers read the built intent straight from the public field.
 */
using com.tortatra.basis;
using System;

namespace com.tortatra.service.sync
{
    public class SyncIntent
    {
        /// <summary>
        /// Public, so callers take the finished intent from here; if code replaces it with null,
        /// later setters silently do nothing.
        /// </summary>
        public Intent mIntent;        
        
        /// <summary>
        /// The action given here names the sync operation; setAction can replace it later.
        /// </summary>
        public SyncIntent(String a_SyncAction)
        {
            mIntent = new Intent(a_SyncAction);
        }

        #region Public methods

        /// <summary>
        /// The overloads differ only in value type, and each forwards to the putExtra of the same
        /// type, so the extra keeps its type. A receiver must read a byte, a short or an int with
        /// the matching getter.
        /// </summary>
        public SyncIntent setSyncParameter(String name, bool value)
        {
            if (mIntent != null)
            {
                mIntent.putExtra(name, value);
            }
            return this;
        }

        public SyncIntent setSyncParameter(String name, byte value)
        {
            if (mIntent != null)
            {
                mIntent.putExtra(name, value);
            }
            return this;
        }

        public SyncIntent setSyncParameter(String name, char value)
        {
            if (mIntent != null)
            {
                mIntent.putExtra(name, value);
            }
            return this;
        }

        public SyncIntent setSyncParameter(String name, short value)
        {
            if (mIntent != null)
            {
                mIntent.putExtra(name, value);
            }
            return this;
        }

        public SyncIntent setSyncParameter(String name, int value)
        {
            if (mIntent != null)
            {
                mIntent.putExtra(name, value);
            }
            return this;
        }

        public SyncIntent setSyncParameter(String name, int[] value)
        {
            if (mIntent != null)
            {
                mIntent.putExtra(name, value);
            }
            return this;
        }

        public SyncIntent setSyncParameter(String name, long value)
        {
            if (mIntent != null)
            {
                mIntent.putExtra(name, value);
            }
            return this;
        }

        public SyncIntent setSyncParameter(String name, float value)
        {
            if (mIntent != null)
            {
                mIntent.putExtra(name, value);
            }
            return this;
        }

        public SyncIntent setSyncParameter(String name, double value)
        {
            if (mIntent != null)
            {
                mIntent.putExtra(name, value);
            }
            return this;
        }

        public SyncIntent setSyncParameter(String name, String value)
        {
            if (mIntent != null)
            {
                mIntent.putExtra(name, value);
            }
            return this;
        }

        /// <summary>
        /// The object array is passed to putExtra as the array itself, not element by element.
        /// </summary>
        public SyncIntent setSyncParameter(String name, Object[] array)
        {
            if (mIntent != null)
            {
                mIntent.putExtra(name, array);
            }
            return this;
        }

        public SyncIntent setSyncParameter(String name, long[] longArray)
        {
            if (mIntent != null)
            {
                mIntent.putExtra(name, longArray);
            }
            return this;
        }

        /// <summary>
        /// Replaces the action set in the constructor. It returns void, so it has to be the last
        /// call in a chain.
        /// </summary>
        public void setAction(String actionStartSync)
        {
            if (mIntent != null)
            {
                mIntent.setAction(actionStartSync);
            }
        }
        #endregion
    }
}
