/*
 * Ties one native symbol session pointer to the ModuleInfo it was loaded for, and owns that
 * pointer until it is released. Lookups go through the pointer while it is set. Dispose or the
 * finalizer releases it exactly once, because ReleaseSession nulls the pointer after calling
 * Release.
 */
using System;
using System.Runtime.InteropServices;

namespace StandaloneSymbolParser
{
	public partial class ModuleSymbolSession : IDisposable
	{
		unsafe private IDiaSession* SessionPtr;
		private ModuleInfo ModInfo = null;

		unsafe public ModuleSymbolSession(IDiaSession* Session, ModuleInfo Module)
		{
			SessionPtr = Session;
			ModInfo = Module;
		}

		~ModuleSymbolSession()
		{
			Dispose(false);
		}

		[return: MarshalAs(UnmanagedType.U1)]
		unsafe public Boolean GetSymbolInformation(UInt64 Address, ref String OutFileName, ref String OutFunction, ref Int32 OutLineNumber)
		{
			// After release the pointer is null, so the method returns false without dereferencing
			// it.
			return SessionPtr != null && SessionPtr->findSymbolByVA(Address, ref OutFileName, ref OutFunction, ref OutLineNumber);
		}

		unsafe private void ReleaseSession()
		{
			if ( SessionPtr != null )
			{
				SessionPtr->Release();
				// Nulling the pointer makes later ReleaseSession calls and lookups do nothing.
				SessionPtr = null;
			}
		}

		public ModuleInfo ModuleInformation
		{
			get
			{
				return ModInfo;
			}
		}

		/// <summary>
		/// Releases the session and stops finalization, so ReleaseSession is not run a second time by a
		/// finalizer.
		/// </summary>
		private void __Dispose()
		{
			ReleaseSession();
			System.GC.SuppressFinalize(this);
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] Boolean disposing)
		{
			if ( disposing )
			{
				__Dispose();
			}
			else
			{
				// The finalizer path releases only the native session and does not call
				// SuppressFinalize.
				ReleaseSession();
			}
		}

		#region IDisposable Members

		
		public void Dispose()
		{		
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		#endregion
	}
	
}
