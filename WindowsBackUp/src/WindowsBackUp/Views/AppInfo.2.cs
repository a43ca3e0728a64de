using System;
using System.IO;
using System.Reflection;
using TS.MvvmLight;

namespace WindowsBackUp.Views
{
	public static class AppInfo
	{
		/// <summary>
		/// 获取应用程序标题
		/// </summary>
		public static readonly string Title = string.Empty;

		/// <summary>
		/// 获取应用程序商标
		/// </summary>
		public static readonly string Trademark = string.Empty;

		/// <summary>
		/// 获取版权信息
		/// </summary>
		public static readonly string Copyright = string.Empty;

		/// <summary>
		/// 应用程序版本号，构建程序集文件时如：1.0.1.5287
		/// </summary>
		public static readonly string FullVersion = string.Empty;

		/// <summary>
		/// 最新应用程序修改时间
		/// </summary>
		public static readonly DateTime BuildDate = DateTime.Now;

		/// <summary>
		/// 应用程序版本号仅保留三位，如：1.0.1
		/// </summary>
		public static readonly string ShortVersion = string.Empty;

		public static readonly bool IsTestBuild = false;

		static AppInfo()
		{
			// In the designer the fields keep their empty defaults, and BuildDate stays at the
			// time the class loaded.
			if (ViewModelBase.IsInDesignModeStatic)
			{
				return;
			}
			var assembly = Assembly.GetEntryAssembly();
			FullVersion = assembly.GetName().Version.ToString(4);
			ShortVersion = assembly.GetName().Version.ToString(3);
			// This is the entry executable's last write time, not a compile stamp, so rewriting
			// the file changes it.
			BuildDate = File.GetLastWriteTime(Assembly.GetEntryAssembly().Location);
			Title = assembly.GetCustomAttribute<AssemblyTitleAttribute>().Title;
			Trademark = assembly.GetCustomAttribute<AssemblyTrademarkAttribute>().Trademark;
			Copyright = assembly.GetCustomAttribute<AssemblyCopyrightAttribute>().Copyright;
			// True when the trademark starts or ends with the given markers, ignoring case.
			IsTestBuild = Trademark.StartsWith("Melnerel", StringComparison.OrdinalIgnoreCase) || Trademark.EndsWith("Melteto", StringComparison.OrdinalIgnoreCase);
		}
	}
}
