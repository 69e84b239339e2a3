/*
 * Defines the DRM category of result codes and turns such codes into names and descriptions. Each
 * code is built by passing the DRM category and a small number to MKResult.MK_S or MKResult.MK_E.
 * Both lookup methods ask the common MKResult tables first and fall back to the DRM-specific
 * answers only when those return null.
 */
using ElvaZo;

namespace DRM
{
	
	public class DRMResult
	{
		/// <summary>
		/// Category value shared by every code below: 4 &lt;&lt; 6 is 256. Because it is const, it
		/// is ready before the static readonly codes that use it are initialised.
		/// </summary>
		public const int MK_C_DRM = (4 << 6);
		public readonly static int MK_S_DRM_COND_MDAT_ICMPLT = MK_S_DRM(1);
		/// <summary>
		/// The error numbers fall into groups: 0 to 8 are general, 512 to 515 concern keys, 768 to
		/// 770 content and 1024 to 1029 licenses.
		/// </summary>
		public readonly static int MK_E_DRM_FAIL = MK_E_DRM(0);
		public readonly static int MK_E_DRM_CRIT = MK_E_DRM(1);
		public readonly static int MK_E_DRM_PCOND = MK_E_DRM(2);
		public readonly static int MK_E_DRM_CRYPTFAIL = MK_E_DRM(8);
		public readonly static int MK_E_DRM_PKEYCRPT = MK_E_DRM(512);
		public readonly static int MK_E_DRM_KEYNFOUND = MK_E_DRM(513);
		public readonly static int MK_E_DRM_KEYFCRPT = MK_E_DRM(514);
		public readonly static int MK_E_DRM_KEYFNFOUND = MK_E_DRM(515);
		public readonly static int MK_E_DRM_CNTCRPT = MK_E_DRM(768);
		public readonly static int MK_E_DRM_CNTNSUP = MK_E_DRM(769);
		public readonly static int MK_E_DRM_CNTEXP = MK_E_DRM(770);
		public readonly static int MK_E_DRM_LICCRPT = MK_E_DRM(1024);
		public readonly static int MK_E_DRM_LICNSUP = MK_E_DRM(1025);
		public readonly static int MK_E_DRM_LICNSTART = MK_E_DRM(1026);
		public readonly static int MK_E_DRM_LICEXP = MK_E_DRM(1027);
		public readonly static int MK_E_DRM_LICWRONG = MK_E_DRM(1028);
		public readonly static int MK_E_DRM_LICMISSING = MK_E_DRM(1029);
		
		/// <summary>
		/// Builds a success code in the DRM category; the way category and number are combined is
		/// left to MKResult.MK_S, just as MK_E_DRM leaves it to MKResult.MK_E.
		/// </summary>
		public static int MK_S_DRM(int aCode)
		{
			return MKResult.MK_S(MK_C_DRM, aCode);
		}
		
		public static int MK_E_DRM(int aCode)
		{
			return MKResult.MK_E(MK_C_DRM, aCode);
		}

		/*
		 * Description: Return a descriptive string of the DRM category
		 */
		public static string MK_DRM_GetCategoryDesc(int aRes, ref string aName)
		{
			string r;

			/* Get common stuff */
			if(null != (r = MKResult.MK_GetCategoryDesc(aRes, ref aName)))
			{
				return r;
			}

			/* Get specific stuff */
			int category = MKResult._MK_CATEGORY(aRes);

			// Reached only when the common lookup returned null. Any code whose category is DRM
			// gets the name "DRM"; anything else yields null, with aName left as the common lookup
			// left it.
			if(category == MK_C_DRM)
			{
				aName = "DRM";
				return "MK_C_DRM";
			}

			return null;
		}

		/*
		 * Description: Return a descriptive string of the DRM result code
		 */
		public static string MK_DRM_GetResultDesc(int aRes, ref string aName)
		{
			string r;

			/* Get common stuff */
			if(null != (r = MKResult.MK_GetResultDesc(aRes, ref aName)))
			{
				return r;
			}

			/* Get specific stuff */
			int category = MKResult._MK_CATEGORY(aRes);

			// Each known DRM error is matched by equality against the fields above. A DRM-category
			// code with no match here, such as MK_S_DRM_COND_MDAT_ICMPLT, falls through to null
			// unless the common lookup already described it.
			if(category == MK_C_DRM)
			{
				if(aRes == MK_E_DRM_FAIL)
				{
					aName = "MK_E_DRM_FAIL";
					return "Unspecified failure";
				}
				else if(aRes == MK_E_DRM_CRIT)
				{
					aName = "MK_E_DRM_CRIT";
					return "Unspecified critical/abortive failure";
				}
				else if(aRes == MK_E_DRM_PCOND)
				{
					aName = "MK_E_DRM_PCOND";
					return "DRM precondition failed";
				}
				else if(aRes == MK_E_DRM_CRYPTFAIL)
				{
					aName = "MK_E_DRM_CRYPTFAIL";
					return "Platform crypto-function failed";
				}
				else if(aRes == MK_E_DRM_PKEYCRPT)
				{
					aName = "MK_E_DRM_PKEYCRPT";
					return "Private key corrupt";
				}
				else if(aRes == MK_E_DRM_KEYNFOUND)
				{
					aName = "MK_E_DRM_KEYNFOUND";
					return "AES key not found";
				}
				else if(aRes == MK_E_DRM_KEYFCRPT)
				{
					aName = "MK_E_DRM_KEYFCRPT";
					return "DRM key file corrupt";
				}
				else if(aRes == MK_E_DRM_KEYFNFOUND)
				{
					aName = "MK_E_DRM_KEYFNFOUND";
					return "DRM key file not found";
				}
				else if(aRes == MK_E_DRM_CNTCRPT)
				{
					aName = "MK_E_DRM_CNTCRPT";
					return "Content corrupt";
				}
				else if(aRes == MK_E_DRM_CNTNSUP)
				{
					aName = "MK_E_DRM_CNTNSUP";
					return "Unsupported content version";
				}
				else if(aRes == MK_E_DRM_CNTEXP)
				{
					aName = "MK_E_DRM_CNTEXP";
					return "Content expired";
				}
				else if(aRes == MK_E_DRM_LICCRPT)
				{
					aName = "MK_E_DRM_LICCRPT";
					return "License corrupt";
				}
				else if(aRes == MK_E_DRM_LICNSUP)
				{
					aName = "MK_E_DRM_LICNSUP";
					return "Unsupported license version";
				}
				else if(aRes == MK_E_DRM_LICNSTART)
				{
					aName = "MK_E_DRM_LICNSTART";
					return "License not yet valid/active";
				}
				else if(aRes == MK_E_DRM_LICEXP)
				{
					aName = "MK_E_DRM_LICEXP";
					return "License expired";
				}
				else if(aRes == MK_E_DRM_LICWRONG)
				{
					aName = "MK_E_DRM_LICWRONG";
					return "License does not match user, device or content";
				}
				else if(aRes == MK_E_DRM_LICMISSING)
				{
					aName = "MK_E_DRM_LICMISSING";
					return "A license needed for playback is missing";
				}
			}

			return null;
		}
	}
}
