using DalleRex.CommonData;

namespace DalleRex.MobileDevice
{
	/// <summary>
	/// The root object of the device's tree.
	/// </summary>
	internal class PDAPWObject : PWObject
	{
		public PDAPWObject(PWObject a_Parent, string a_strName, ObjectType a_Type, object a_Data)
			: base(a_Parent, a_strName, a_Type, a_Data)
		{
		}
	}
}
