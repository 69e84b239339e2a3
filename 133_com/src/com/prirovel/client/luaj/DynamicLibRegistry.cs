/*
 * Holds one global registry: register forwards each library to the installed subclass's
 * onRegister. Instance is null until install is called.
 */
using org.luaj.vm;

namespace com.prirovel.client.luaj {
public abstract class DynamicLibRegistry {

	private static DynamicLibRegistry instance;

	protected internal abstract void onRegister(DynamicLib lib);

	public static DynamicLibRegistry Instance
	{
		get
		{
			return instance;
		}
	}
	
	public static void install(DynamicLibRegistry registry) {
		instance = registry;	
	}
	
	public void register(DynamicLib lib) {
		onRegister(lib);
	}
}
}
