using System.CodeDom.Compiler;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace belreren.Properties
{
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "14.0.0.0")]
	internal sealed class Settings : ApplicationSettingsBase
	{
		private static Settings defaultInstance = (Settings)SettingsBase.Synchronized(new Settings());

		public static Settings Default => defaultInstance;

		[UserScopedSetting]
		[DefaultSettingValue("False")]
		public bool EnabledColectChannel
		{
			get => (bool)this[nameof(EnabledColectChannel)];
			set => this[nameof(EnabledColectChannel)] = value;
		}
	}
}
