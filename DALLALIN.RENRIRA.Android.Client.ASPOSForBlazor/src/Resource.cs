// ReSharper disable once CheckNamespace
namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor {
	public partial class Resource {
		public partial class Color
		{
			/// <summary>
			/// Runs once, before Color is first used, so its resource ids are updated before any
			/// are read.
			/// </summary>
			static Color ()
			{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues ();
			}

			/// <summary>
			/// Private, so Color cannot be instantiated from outside.
			/// </summary>
			private Color ()
			{
			}
		}
	}
}
