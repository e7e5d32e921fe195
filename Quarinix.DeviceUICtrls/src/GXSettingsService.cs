/*
 * Exposes one public untyped hashtable that callers read and fill directly.
 */
using System.Collections;

namespace Quarinix.DeviceUICtrls
{
	public class GXSettingsService
	{
		public System.Collections.Hashtable Items = new System.Collections.Hashtable();
	}
}
