// Stand-in for the Beebyte Obfuscator plug-in (Beebyte.Obfuscator): the [Skip] marker, which does nothing here.
using System;

namespace Beebyte.Obfuscator {
	[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = false)]
	public class SkipAttribute : Attribute {
	}
}
