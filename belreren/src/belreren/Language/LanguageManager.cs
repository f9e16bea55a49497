/*
 * Collects the names of the XAML files in the base directory's Languages folder once, then
 * switches the application's language by replacing its resource dictionary among the merged
 * dictionaries. SetAppLanguage builds the file URI. ChangeLanguage uses
 * GetLanguageResourceDictionary to find the dictionary whose source contains the old language
 * name, and replaces it or appends the new one. If switching fails for any reason, the relative
 * en-us dictionary is loaded and the configured language is reset to "en-us".
 */
using libmpv.Extensions;
using belreren.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace belreren.Language
{
	public static class LanguageManager
	{
        public static List<string> Languages;

        private static readonly Uri BaseDirectoryUri;

		static LanguageManager()
		{
			BaseDirectoryUri = new Uri(AppSettings.BaseDirectory);
			Languages = new List<string>(2);
			var languageFolder = new DirectoryInfo(Path.Combine(AppSettings.BaseDirectory, "Languages"));
			if (languageFolder.Exists)
			{
				FileInfo[] languageFiles = languageFolder.GetFiles("*.xaml", SearchOption.TopDirectoryOnly);
				if (languageFiles.Length == 0)
				{
					return;
				}
				foreach (FileInfo fileInfo in languageFiles)
				{
					// A file named "zh-cn.xaml" yields "zh-cn"; names that are empty after
					// trimming are skipped.
					var lang = fileInfo.Name.SafeNameWithoutExtension().TrimFast();
					if (!lang.IsEmpty())
					{
						Languages.Add(lang);
					}
				}
			}
		}

		public static string GetLanguageValue(string key)
		{
			// A key that is missing from the resources, or maps to a value that is not a string,
			// falls back to the built-in default table.
			return App.Instance.Resources[key] as string ?? DefaultLanguage.GetDefaultLang(key);
		}

		public static void SetAppLanguage(string oldLang, string newLang)
		{
			bool isChanged = false;

			try
			{
				// An unknown newLang loads nothing here, so isChanged stays false and the en-us
				// fallback below runs.
				if (Languages.AnyEnumerable(lang => lang.EqualsFast(newLang)))
				{
					var file = new Uri(BaseDirectoryUri, "Languages/" + newLang + ".xaml");
					var resource = new ResourceDictionary { Source = file };
					isChanged = ChangeLanguage(oldLang, resource);
				}
				else if (!Languages.Contains("en-us"))
				{
					Languages.Add("en-us");
				}
			}
			catch
			{
			}

			if (!isChanged)
			{
                ResourceDictionary resource = new ResourceDictionary
                {
                    Source = new Uri("Languages/en-us.xaml", UriKind.RelativeOrAbsolute)
                };
                ChangeLanguage(oldLang, resource);
                AppSettings.ConfigMng.Instance.Language = "en-us";
            }
		}

		/// <summary>
		/// Returns the searched dictionary itself, not the match; the match comes back through
		/// resourceDictionary, and null means no source path contained the old name.
		/// </summary>
		private static ResourceDictionary GetLanguageResourceDictionary(ResourceDictionary resource, string oldResourceString, ref ResourceDictionary resourceDictionary)
		{
			bool isExist = false;
			try
			{
				foreach (var dictionary in resource.MergedDictionaries)
				{
					var path = dictionary?.Source?.OriginalString;
					if (path != null && path.FastContains(oldResourceString))
					{
						resourceDictionary = dictionary;
						isExist = true;
						break;
					}
				}
			}
			catch
			{
			}

			if (!isExist)
			{
				return null;
			}

			return resource;
		}

		private static bool ChangeLanguage(string oldResourceString, ResourceDictionary newResources)
		{
			bool isChanged = false;

			try
			{
				if (!oldResourceString.IsEmpty())
				{
					ResourceDictionary oldResource = null;
					var curResource = GetLanguageResourceDictionary(App.Instance.Resources, oldResourceString, ref oldResource);
					if (curResource != null && oldResource != null)
					{
						curResource.MergedDictionaries.Insert(0, newResources); //添加至0也就是加载在其他Theme之前
						curResource.MergedDictionaries.Remove(oldResource);
						isChanged = true;
					}
				}
				if (!isChanged)
				{
					// Reached when oldResourceString is empty or matches no source path; the new
					// dictionary is then appended to the application resources instead of
					// replacing one.
					App.Instance.Resources.MergedDictionaries.Add(newResources);
					isChanged = true;
				}
			}
			catch
			{
				isChanged = false;
			}

            return isChanged;
        }
    }
}
