/*
 * Keeps up to 64 key/value string pairs in two parallel fixed arrays, where Keys[i] pairs with
 * Vals[i] and a null key marks a free slot. MK_Env_SetVar inserts, replaces or removes a pair,
 * MK_Env_GetVar looks one up by string.Compare equality, and MK_Env_Nullify frees every slot.
 */
namespace MKCommon
{
    using ElvaZo;

    public class MK_Env
    {
        /// <summary>
        /// Key strings for variables, each starting with '$'.
        /// </summary>
        public string _MK_ENV_EST_DL_SPEED   = "$EST_DL_SPEED";
        public string _MK_ENV_AVG_BUF_SZ     = "$AVG_BUF_SZ";
        public string _MK_ENV_NETWORK_TYPE   = "$NETWORK_TYPE";

        public static uint _MK_ENV_MAXPARAMS = 64;

        public string[]                      Keys    = new string[_MK_ENV_MAXPARAMS];
        public string[]                      Vals    = new string[_MK_ENV_MAXPARAMS];

        public MK_Env()
        {
        }
        public void MK_Env_Nullify()
        {
            uint aCnt = 0;

            for (aCnt = 0; aCnt < MK_Env._MK_ENV_MAXPARAMS; aCnt++)
            {
                this.Keys[aCnt] = null;
                this.Vals[aCnt] = null;
            }
        }

        public int MK_Env_SetVar(string aKey, string aVal)
        {
            uint aCnt = 0;

            // First pass: an existing key is updated in place, or removed when aVal is null, so
            // one key never occupies two slots.
            for (aCnt = 0; aCnt < MK_Env._MK_ENV_MAXPARAMS; aCnt++)
            {
                if (this.Keys[aCnt] != null && 0 == string.Compare(aKey, this.Keys[aCnt]))
                {
                    if (aVal != null)
                    {
                        this.Vals[aCnt] = null;
                        this.Vals[aCnt] = aVal;
                    }
                    else
                    {
                        this.Keys[aCnt] = null;
                        this.Vals[aCnt] = null;
                    }
                    return MKResult.MK_S_OK;
                }
            }

            // Second pass takes the first free slot, which may be a hole left by an earlier
            // removal; with all 64 taken MK_S_TRUNC is returned and nothing is stored.
            for (aCnt = 0; aCnt < MK_Env._MK_ENV_MAXPARAMS; aCnt++)
            {
                if (this.Keys[aCnt] == null)
                {
                    this.Keys[aCnt] = aKey;
                    this.Vals[aCnt] = aVal;
                    return MKResult.MK_S_OK;
                }
            }
            return MKResult.MK_S_TRUNC;
        }

        public string MK_Env_GetVar(string aKey)
        {
            uint aCnt = 0;

            // A null key and a missing key both give null.
            if (aKey != null)
            {
                for (aCnt = 0; aCnt < MK_Env._MK_ENV_MAXPARAMS; aCnt++)
                {
                    if (this.Keys[aCnt] != null && 0 == string.Compare(aKey, this.Keys[aCnt]))
                    {
                        return this.Vals[aCnt];
                    }
                }
            }
            return null;
        }


    }
}
