/*
 * Nested resource style class updates Android resource ID values once, before the class is first
 * used.
 */
#pragma warning disable 1591

namespace DALLALIN.RENRIRA.Android.Client.POSForBlazor
{
	public partial class Resource
	{
		public partial class Style
		{
			static Style()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}

			/// <summary>
			/// Private constructor blocks instances from outside, so the class serves only as a
			/// holder for resource IDs.
			/// </summary>
			private Style()
			{
			}
		}
	}
}
#pragma warning restore 1591
