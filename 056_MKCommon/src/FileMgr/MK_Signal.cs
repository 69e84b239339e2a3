/*
 * Lets one thread report a result code to another. MK_Signal_Set stores the result and raises a
 * flag under a lock, then signals an AutoResetEvent. A waiting thread blocks in MK_Signal_Wait and
 * then reads the flag and result with MK_Signal_Get and MK_Signal_Res. MK_Signal_Reset clears the
 * flag and result but leaves the event alone.
 */
using System.Threading;

using DWORD=System.UInt32;
using DWORD_PTR=System.IntPtr;

using HANDLE=System.Threading.AutoResetEvent;

using ElvaZo;

using MK_U8 = System.Byte;
using MK_S8 = System.SByte;
using MK_U16 = System.UInt16;
using MK_S16 = System.Int16;
using MK_U32 = System.UInt32;
using MK_S32 = System.Int32;
using MK_U64 = System.UInt64;
using MK_S64 = System.Int64;
using MK_F = System.Single;
using MK_DF = System.Double;
using MK_WC = System.Char;

using MK_RES = System.Int32;

using MK_U32_Ptr = System.Object;

using MK_BOOL = System.Boolean;

namespace FileMgr
{
	public class MK_Signal
	{
		/*=======================================================================
		 * MK_Signal::MK_Signal_Set *
		 =======================================================================*/
		public MK_RES MK_Signal_Set(MK_RES aRes)
		{
			lock (this)
			{
				this.mSignal = true;
				this.mRes = aRes;
			}
			// The event is signalled after the lock is released, so a thread woken by it reads the
			// flag and result already stored.
			this.mWaitHandle.Set();

			return MKResult.MK_S_OK;
		}

		/*=======================================================================
		 * MK_Signal::MK_Signal_Get *
		 =======================================================================*/
		public MK_BOOL MK_Signal_Get()
		{
			MK_BOOL res;

			lock(this)
			{
				res = this.mSignal;
			}

			return res;
		}

		/*=======================================================================
		 * MK_Signal::MK_Signal_Res *
		 =======================================================================*/
		public MK_RES MK_Signal_Res()
		{
			MK_RES aRes;

			lock(this)
			{
				aRes = this.mRes;
			}

			// Reading the result also puts the event into the unsignalled state.
			this.mWaitHandle.Reset();

			return aRes;
		}

		/*=======================================================================
		 * MK_Signal::MK_Signal_Wait *
		 =======================================================================*/
		public MK_RES MK_Signal_Wait(DWORD aMSec)
		{
			DWORD ms = (DWORD)Time.MK_Tick_Now();
			MK_RES res = MKResult.MK_S_OK;

			// The event is reset before waiting, so a Set made before this call does not end the
			// wait; the raised flag still records it for MK_Signal_Get.
			this.mWaitHandle.Reset();

			// The method returns MK_S_OK whether the wait was signalled or timed out. aMSec is
			// cast to int, so uint.MaxValue becomes -1, which WaitOne treats as an infinite wait.
			this.mWaitHandle.WaitOne((int)aMSec);

			return res;
		}

		/*=======================================================================
		 * MK_Signal::MK_Signal_Reset *
		 =======================================================================*/
		public void MK_Signal_Reset()
		{
			lock(this)
			{
				this.mSignal = false;
				this.mRes = MKResult.MK_S_OK;
			}
		}

		/*=======================================================================
		 * MK_Signal::Constructor *
		 =======================================================================*/
		public MK_Signal()
		{
			mRes = MKResult.MK_S_OK;
		}

		private MK_BOOL mSignal = false;

		private MK_RES mRes = MKResult.MK_S_OK;
		/// <summary>
		/// Created in the signalled state; MK_Signal_Wait resets it before each wait.
		/// </summary>
		private HANDLE mWaitHandle = new HANDLE(true);

		public static int MK_SYNC_OWNID_INV = -1;
	}
}
