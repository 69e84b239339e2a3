/*
 * Creates an object from a type name through reflection and returns null rather than throwing when
 * creation fails. Type.GetType is tried first; when it finds no type, CreateInstance(null) throws
 * ArgumentNullException, and a second lookup runs through a_Context over the deployment's assembly
 * parts named a_Assembly, while the calling thread waits on an event for it to finish.
 */
using System;
using System.Reflection;
using com.tortatra.basis;

namespace com.tortatra.utils
{
	/// <summary>
	/// Helper to instanciated a class given its name
	/// </summary>
    public class ClassInstanciation
	{
        private const string TAG = "ClassInstanciation - ";

         /**
          * Instanciate a class without specifying its module
          * @param aClassName fully qualified Class name
          * @return an instance of the class if existed, otherwise returns null
          */
        public static Object instanciateClass (String aClassName, string a_Assembly, System.Threading.SynchronizationContext a_Context)
		{
				Object instanciatedObject = null;

				// A name that is not assembly-qualified is found only in the calling assembly and
				// mscorlib; otherwise GetType returns null.
				try {
						instanciatedObject = Activator.CreateInstance (Type.GetType (aClassName));

				} catch (UnauthorizedAccessException e) {
						Log.e ("PHONEBACKUP", TAG + "instanciateClass CAN NOT INSTANCIATE " + aClassName, e);
				} catch (ArgumentNullException) {
					// Without a context the fallback is skipped and null is returned.
					if (a_Context != null) {
						System.Threading.ManualResetEvent waitEvent = new System.Threading.ManualResetEvent(false);

						a_Context.Send ((object userSuppliedState) => {
										  if (System.Windows.Deployment.Current != null
										  	 && a_Assembly != null && a_Assembly.Length > 0)
										  {
										  	 // Search in assemblies statically referenced
										  	 foreach (System.Windows.AssemblyPart lPart in System.Windows.Deployment.Current.Parts)
										  	 {
										  	 	// A part matches only when its Source without .dll
										  	 	// equals a_Assembly exactly; if that assembly lacks
										  	 	// the type, the failed creation is logged and the
										  	 	// scan continues.
										  	 	string lAssemblyPartName = lPart.Source.Replace(".dll", String.Empty);

										  	 	if (lAssemblyPartName.Equals(a_Assembly))
										  	 	{
										  	 		Assembly lAssembly = Assembly.Load(lAssemblyPartName);
										  	 		Type lType = lAssembly.GetType(aClassName);

										  	 		try {
										  	 			instanciatedObject = Activator.CreateInstance(lType);
										  	 			break;
										  	 		}
										  	 		catch (Exception e)
										  	 		{
										  	 			Log.e ("PHONEBACKUP", TAG + "instanciateClass second try failed for " + a_Assembly + "::" + aClassName, e);
										  	 		}
										  	 	}
										  	 }
										  }

										  // Reached whether or not an instance was made, so the
										  // WaitOne below always gets released.
										  waitEvent.Set ();
									   }, null);

						waitEvent.WaitOne ();
					}

				} catch (Exception e) {
						// Any other failure, such as a missing parameterless constructor, is
						// logged and null is returned.
						Log.e ("PHONEBACKUP", TAG + "instanciateClass CAN NOT INSTANCIATE " + aClassName, e);
				}

				return instanciatedObject;
        }
    }
}
