#pragma warning disable 1591

namespace DALLALIN.RENRIRA.Android.Client.ASPOSForBlazor {
	
	
	/// <summary>
	/// Utilitário de classe de recurso que encapsula arquivos de recurso compilados.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.1.99.67")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
