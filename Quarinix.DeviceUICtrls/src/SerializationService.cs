/*
 * Implements the designer serialization service by packing objects into a GXSerializer and later
 * restoring controls from it. Serialize returns the serializer itself as the opaque data, so
 * Deserialize and Paste expect that same object back. Both restore through Parent and
 * SelectedItem, which must be set first, and differ only in the final flag passed.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Quarinix.DeviceUICtrls
{
	public class SerializationService : System.ComponentModel.Design.Serialization.IDesignerSerializationService
	{
		public GXDesignPanel Parent;
		public System.Windows.Forms.Control SelectedItem;

		public object Serialize(System.Collections.ICollection objects)
		{
			GXSerializer serializer = new GXSerializer();
			// The collection is copied into an array sized by its Count so it can be passed as
			// object[].
			object[] items = new object[objects.Count];
			objects.CopyTo(items, 0);
			serializer.Serialize(items);
			return serializer;
		}

		public System.Collections.ICollection Deserialize(object serializationData)
		{
			Quarinix.Device.GXDevice dev = Parent.MainContainer.GetService(typeof(Quarinix.Device.GXDevice)) as Quarinix.Device.GXDevice;
			// The direct cast throws on data of another type; only null data yields a null result.
			GXSerializer serializer = (GXSerializer)serializationData;
			if (serializer == null)
			{
				return null;
			}
			return serializer.Deserialize(Parent, SelectedItem, dev, false);
		}

		public System.Collections.ICollection Paste(object serializationData)
		{
			Quarinix.Device.GXDevice dev = Parent.MainContainer.GetService(typeof(Quarinix.Device.GXDevice)) as Quarinix.Device.GXDevice;
			GXSerializer serializer = (GXSerializer)serializationData;
			if (serializer == null)
			{
				return null;
			}
			return serializer.Deserialize(Parent, SelectedItem, dev, true);
		}
	}
}
