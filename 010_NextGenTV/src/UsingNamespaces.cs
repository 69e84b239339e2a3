// Namespaces that the app's files name only in `using` lines; no type of theirs is used.
namespace com.quanezo.tdata.iface { }
namespace com.quanezo.tdata.impl { }
namespace com.quanezo.tdata.sys { }
namespace com.elb.mobibaseapp.core { }
namespace com.elb.mobibaseapp.platform.shareddata { }
namespace crl.android.pm98.utils { }
