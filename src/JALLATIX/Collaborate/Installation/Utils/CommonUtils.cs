/*
 * Static helpers for the installer: finding running client, model-server and Revit processes by
 * name, checking free disk space, ending child processes and matching setup processes, writing
 * shell shortcuts, writing and removing Revit add-in manifests, and tracking install directories
 * in an XML config. HandleInstallXml loads that config through InstallConfig and deletes the
 * directories it lists with DeleteDirectory. Any directory that cannot be removed stays in the
 * list, so a later call tries again. CreateUninstallLnk moves the installer executable into the
 * uninstall-update directory before pointing shortcuts at it, and CreateShortCut sets that same
 * directory as every shortcut's working directory.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Xml;

namespace JALLATIX.Collaborate.Installation.Utils
{
	internal static partial class CommonUtils
	{
		/// <summary>
		/// Process names carry no extension, so the constant's file name is stripped before the
		/// lookup. The result is true when at least one process matches.
		/// </summary>
		public static bool IsRunCollaborateApp()
		{
			string processName = Path.GetFileNameWithoutExtension(Constant.OriXTClientExeName);
			Process[] processesByName = Process.GetProcessesByName(processName);
			return processesByName.Length != 0;
		}

		public static bool IsRunCollaborateModelServerApp()
		{
			string processName = Path.GetFileNameWithoutExtension(Constant.OriXTModelServerMgrExeName);
			Process[] processesByName = Process.GetProcessesByName(processName);
			return processesByName.Length != 0;
		}

		public static bool IsRunRevit()
		{
			const string processName = "revit";
			Process[] processesByName = Process.GetProcessesByName(processName);
			return processesByName.Length != 0;
		}

		public static Brush GetBrushResourceFromApp(string key)
		{
			// Builds a new ResourceDictionary from the App.xaml resource on each call and casts
			// the entry. A missing key gives null, and a non-Brush entry throws
			// InvalidCastException.
			var source = new Uri("JALLATIX.Collaborate.Installation;component/App.xaml", UriKind.Relative);
			return (Brush)new ResourceDictionary { Source = source }[key];
		}

		public static bool CheckDriveSize(char driveName)
		{
			string strDriveName = driveName.ToString();

			DriveInfo[] driveInfos = DriveInfo.GetDrives();

			foreach (var driveInfo in driveInfos)
			{
				// Drive names look like C:\, so a prefix match on the letter picks the drive. Only
				// fixed drives count, and a letter with no fixed drive falls through to false.
				if (driveInfo.DriveType == DriveType.Fixed
					&& driveInfo.Name.StartsWith(strDriveName, StringComparison.CurrentCultureIgnoreCase))
				{
					// The constant is scaled by 1024³. A value of 10 requires 10 × 1024³ =
					// 10,737,418,240 free bytes.
					return driveInfo.TotalFreeSpace >= (Constant.MinRevitServerStorageSize * 1024d * 1024d * 1024d);
				}
			}

			return false;
		}

		public static void KillRevitInstallPro()
		{
			try
			{
				//杀死setup.exe

				int pid = Process.GetCurrentProcess().Id;
				Logger.Instance.Log($@"当前安装程序ID :  {pid}");
				// First ends every direct child of this installer process, together with its
				// descendants. The children are found through WMI's Win32_Process ParentProcessID.
				using (var searcher = new ManagementObjectSearcher(@"Select * From Win32_Process Where ParentProcessID=" + pid))
				using (var collection = searcher.Get())
				{
					Logger.Instance.Log(collection.Count.ToString());
					foreach (ManagementObject item in collection)
					{
						KillProcessAndChildren(Convert.ToInt32(item["ProcessID"]));
					}
				}

				// Then ends each process named setup whose company name contains Autodesk and
				// whose description contains Autodesk component. Other setup processes keep
				// running.
				foreach (var p in Process.GetProcessesByName("setup"))
				{
					// If reading MainModule throws, the outer catch logs the error and the
					// remaining setup processes are not checked.
					var exePath = p.MainModule.FileName;
					if (File.Exists(exePath))
					{
						var info = FileVersionInfo.GetVersionInfo(exePath);
						//判断是否是过滤的进程
						if (info.CompanyName != null && info.FileDescription != null
							&& info.CompanyName.IndexOf("Autodesk", StringComparison.CurrentCultureIgnoreCase) >= 0
							&& info.FileDescription.IndexOf("Autodesk component", StringComparison.CurrentCultureIgnoreCase) >= 0)
						{
							Logger.Instance.Log($"Kill 进程: {exePath}");
							p.Kill();
						}
					}
				}
			}
			catch (Exception e)
			{
				Logger.Instance.Error(e);
			}
		}

		private static void KillProcessAndChildren(int pid)
		{
			Logger.Instance.Log(pid.ToString());
			// Recurses into the children before killing this process, so the tree is ended
			// bottom-up.
			using (var searcher = new ManagementObjectSearcher("Select * From Win32_Process Where ParentProcessID=" + pid))
			using (var collection = searcher.Get())
				foreach (ManagementObject item in collection)
					KillProcessAndChildren(Convert.ToInt32(item["ProcessID"]));

			try
			{
				// A process that has already exited makes GetProcessById throw. The error is
				// logged and the method returns.
				var process = Process.GetProcessById(pid);
				Trace.WriteLine(string.Format("pid: {0} processName: {1}", pid, process.ProcessName));
				process.Kill();
			}
			catch (Exception e)
			{
				Logger.Instance.Error(e);
			}
		}


		//创建桌面快捷方式
		public static void CreateShortCut(
			string targetPath,
			string lnkFullPath,
			string iconFullPath,
			string arguments)
		{
			// An existing .lnk is deleted first, so the saved shortcut carries none of its old
			// settings.
			if (File.Exists(lnkFullPath))
			{
				File.Delete(lnkFullPath);
			}
			// Uses the Windows Script Host COM object. Nothing is written to disk until Save is
			// called.
			var shell = new IWshRuntimeLibrary.WshShell();
			var shortcut = (IWshRuntimeLibrary.IWshShortcut)shell.CreateShortcut(lnkFullPath);
			shortcut.TargetPath = targetPath;
			// Empty arguments, or an icon path that is empty or points to no file, leave that
			// property unset.
			if (!string.IsNullOrEmpty(arguments))
			{
				shortcut.Arguments = arguments;
			}
			if (!string.IsNullOrEmpty(iconFullPath) && File.Exists(iconFullPath))
			{
				shortcut.IconLocation = iconFullPath;
			}
			shortcut.WorkingDirectory = Constant.Instance.UnInstallUpdateExePath;
			shortcut.WindowStyle = 1; // 1: Normal, 3: Maximized, 7: Minimized windows in Win32 API
			shortcut.Save();
		}
		/// <summary>
		/// 删除文件夹到指定目录
		/// </summary>
		/// <param name="dirPath">要删除的文件夹目录</param>
		public static bool DeleteDirectory(string dirPath)
		{
			// Returns true when the directory is absent or the removal succeeds. Any error is
			// logged and reported as false.
			var dirInfo = new DirectoryInfo(dirPath);
			if (dirInfo.Exists)
			{
				try
				{
					int idx = 1;
					// Finds the first unused sibling name by appending a counter. For C:\App with
					// C:\App1 present, the move goes to C:\App2. A root directory has no Parent,
					// so it throws here and the method returns false.
					var path = Path.Combine(dirInfo.Parent.FullName, dirInfo.Name + idx);
					while (Directory.Exists(path))
					{
						path = Path.Combine(dirInfo.Parent.FullName, dirInfo.Name + (++idx));
					}
					// After the move the original path is free at once, and the renamed copy is
					// deleted next.
					dirInfo.MoveTo(path);
					if (Directory.Exists(path))
					{
						//改过名的也要删除
						Directory.Delete(path, true);
					}

					// The original path is checked again, because something may have recreated it
					// after the move.
					if (Directory.Exists(dirPath))
					{
						//原始的也要删除
						Directory.Delete(dirPath, true);
					}
				}
				catch (Exception ex)
				{
					Logger.Instance.Error(ex);
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// 创建快捷方式
		/// </summary>
		/// <param name="exePath">目标程序路径</param>
		/// <param name="lnkFileName">快捷方式文件名</param>
		public static void CreateShortCutToMenuAndDeskTop(string exePath, string lnkFileName)
		{
			//1.创建一份在桌面上
			string lnkPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), lnkFileName);
			// Passing empty icon and argument strings makes CreateShortCut skip both properties.
			CreateShortCut(exePath, lnkPath, "", "");
			//2.创建一份在开始菜单中
			lnkPath = Path.Combine(GetStartMenuDir(), lnkFileName);
			CreateShortCut(exePath, lnkPath, "", "");
		}

		public static string GetStartMenuDir()
		{
			//创建一份在开始菜单中
			string startMenuDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), @"示例科技\协同大师");
			// The Start menu subfolder under Programs is created on first use and reused after
			// that.
			if (!Directory.Exists(startMenuDir))
			{
				Directory.CreateDirectory(startMenuDir);
			}
			return startMenuDir;
		}

		public static void CreateAddin(string assemblyPath, int revitVersion)
		{
			// A manifest is written only when the folder for this version already exists, for
			// example AddinDir\2020 for revitVersion 2020. Otherwise the method does nothing.
			string addinDir = Path.Combine(Constant.Instance.AddinDir, revitVersion.ToString());
			if (Directory.Exists(addinDir))
			{
				var doc = new XmlDocument();
				using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("JALLATIX.Collaborate.Installation.@JALLATIX.Revit.Collaborate.addin"))
					doc.Load(stream);
				// The Assembly element of the embedded template is set to assemblyPath. A template
				// without that element throws here.
				doc.SelectSingleNode("//Assembly").InnerText = assemblyPath;
				string addinPath = Path.Combine(addinDir, Constant.XTOldAddinName);
				// Save overwrites any manifest with the same name in that folder.
				doc.Save(addinPath);
			}
		}

		public static void ClearAddin(bool deleteInstallDir = true)
		{
			if (Directory.Exists(Constant.RevitAddinsPath))
			{
				// Searches all subfolders of RevitAddinsPath, so matching manifests for every
				// version are collected.
				var existAddin = Directory.GetFiles(Constant.RevitAddinsPath, Constant.XTOldAddinName, SearchOption.AllDirectories).ToList();
				ClearAddin(existAddin, deleteInstallDir);
			}
		}

		private static void ClearAddin(List<string> existAddins, bool deleteInstallDir)
		{
			if (existAddins.Count > 0)
			{
				// Each manifest has its own try block, so one failure is logged and shown to the
				// user while the rest are still processed.
				foreach (string existAddIn in existAddins)
				{
					try
					{
						//删除关联的Dll物理目录
						if (deleteInstallDir)
						{
							// The folder holding the assembly that the manifest names is deleted
							// before the manifest, while the path can still be read from it.
							string assemblyDir = Path.GetDirectoryName(GetAssemblyPath(existAddIn));
							if (Directory.Exists(assemblyDir))
							{
								Directory.Delete(assemblyDir, true);
							}
						}
						File.Delete(existAddIn);
					}
					catch (Exception ex)
					{
						Logger.Instance.Error(ex);
						MessageBox.Show(ex.Message, "错误消息", MessageBoxButton.OK, MessageBoxImage.Error);
					}
				}
			}
		}

		private static string GetAssemblyPath(string addinPath)
		{
			var doc = new XmlDocument();
			doc.Load(addinPath);
			// Returns the text of the first Assembly element anywhere in the file. A file without
			// one throws NullReferenceException, which the caller catches.
			return doc.SelectSingleNode("//Assembly").InnerText;
		}
		/// <summary>
		/// 处理安装的信息
		/// </summary>
		/// <param name="xmlName"></param>
		public static void HandleInstallXml(string xmlName)
		{
			string filePath = Path.Combine(Constant.Instance.InstallConfigPath, xmlName);
			// A config that Load returns as null is replaced by an empty one. Load and Save errors
			// here are not caught.
			var config = InstallConfig.Load(filePath) ?? new InstallConfig { OldInstallDir = new List<string>() };
			#region 先处理之前安装过成旧的版本  
			//删除所有的旧版本的文件夹  
			int i = 0;
			// The index advances only when a deletion fails, because RemoveAt shifts later items
			// down. With [A, B, C] and B undeletable: A is removed, B sits at index 0 so i becomes
			// 1, then C is removed.
			while (i < config.OldInstallDir.Count)
			{
				string oldDir = config.OldInstallDir[i];
				// 删除成功
				if (DeleteDirectory(oldDir))
				{
					//并且删除当前项
					config.OldInstallDir.RemoveAt(i);
				}
				else
				{
					//没有删除成功，继续遍历
					i++;
				}
			}
			#endregion

			string curDir = config.InstallDirectory;
			if (!string.IsNullOrEmpty(curDir))
			{
				//删除当前安装文件
				if (!DeleteDirectory(curDir))
				{
					//这里可能会由于卸载程序的问题，导致删除文件失败，需要添加进入旧的文件里
					config.OldInstallDir.Add(config.InstallDirectory);
				}
			}

			//这里需要清空信息
			config.InstallDirectory = "";
			// With directory and time cleared, the saved record names no current install.
			config.InstallTime = DateTime.MinValue;
			//保存
			config.Save(filePath);
		}
		/// <summary>
		/// 处理安装的信息
		/// </summary>
		/// <param name="xmlName"></param>
		public static void HandleInstallXml(string xmlName, string curInstallDir)
		{
			// Unlike the one-argument overload, any exception here is logged and swallowed, and
			// the config may be left unsaved.
			try
			{
				string filePath = Path.Combine(Constant.Instance.InstallConfigPath, xmlName);
				var config = InstallConfig.Load(filePath) ?? new InstallConfig { OldInstallDir = new List<string>() };
				#region 先处理之前安装过成旧的版本  
				//删除所有的旧版本的文件夹  
				int i = 0;
				while (i < config.OldInstallDir.Count)
				{
					string oldDir = config.OldInstallDir[i];
					//相同的目录不删除
					if (EqualDirectory(oldDir, curInstallDir))
					{
						config.OldInstallDir.RemoveAt(i);
					}
					// 文件夹不存在或者删除成功
					else if (DeleteDirectory(oldDir))
					{
						//并且删除当前项
						config.OldInstallDir.RemoveAt(i);
					}
					else
					{
						//没有删除成功，继续遍历
						i++;
					}
				}
				#endregion

				if (!string.IsNullOrEmpty(config.InstallDirectory))
				{
					// The previous install is deleted only when it differs from curInstallDir.
					// Reinstalling into the same folder keeps it.
					if (!EqualDirectory(config.InstallDirectory, curInstallDir))
					{
						//删除上一次安装的文件夹
						if (!DeleteDirectory(config.InstallDirectory))
						{
							//这里可能会由于卸载程序的问题，导致删除文件失败，需要添加进入旧的文件里
							config.OldInstallDir.Add(config.InstallDirectory);
						}
					}
				}

				//设置当前安装目录
				config.InstallDirectory = curInstallDir;
				config.InstallTime = DateTime.Now;

				//保存
				config.Save(filePath);

			}
			catch (Exception ex)
			{
				Logger.Instance.Error(ex);
			}
		}

		private static bool EqualDirectory(string dir1, string dir2)
		{
			// Null on either side counts as different.
			if (dir1 == null || dir2 == null)
			{
				return false;
			}
			//最后都添加一个间隔符
			string separator = Path.DirectorySeparatorChar.ToString();
			if (!dir1.EndsWith(separator))
			{
				dir1 += separator;
			}
			if (!dir2.EndsWith(separator))
			{
				dir2 += separator;
			}
			return dir1.Equals(dir2, StringComparison.CurrentCultureIgnoreCase);
		}
		/// <summary>
		/// 创建桌面、开始菜单的卸载快捷方式
		/// </summary>
		/// <param name="productDir">软件所在的目录</param>
		public static void CreateUninstallLnk(string productDir, int productId, string unInstallLnkName, bool createMenuUninstall)
		{
			string unInstallLnk = Path.Combine(productDir, unInstallLnkName);
			string iconFullPath = Path.Combine(productDir, @"icon\uninstall.ico");

			#region 移动安装程序至卸载更新目录
			// The executable is moved, not copied, so afterwards productDir no longer holds it.
			string assemblyLocation = Path.Combine(productDir, "JALLATIX.Collaborate.Installation.exe");
			string targetPath = Path.Combine(Constant.Instance.UnInstallUpdateExePath, "JALLATIX.Collaborate.Installation.exe");
			// File.Move fails when the destination exists, so an existing target is deleted first.
			// If that delete fails, the old file stays and the move below is skipped.
			if (File.Exists(targetPath))
			{
				//必须删除然后再创建
				try
				{
					File.Delete(targetPath);
				}
				catch (Exception ex)
				{
					Logger.Instance.Error(ex);
				}
			}
			if (!File.Exists(targetPath))
			{
				// Throws if the executable is no longer in productDir, for example after an
				// earlier call has already moved it.
				File.Move(assemblyLocation, targetPath);
			}
			#endregion
			// For example, productDir C:\P with id 3 gives -productId=3 -curDir="C:\P" -uninstall.
			string arguments = string.Format("-productId={0} -curDir=\"{1}\" -uninstall"
				, productId, productDir);
			// The first uninstall shortcut is placed in productDir itself.
			CreateShortCut(targetPath, unInstallLnk, iconFullPath, arguments);

			if (createMenuUninstall)
			{
				//创建开始菜单中的快捷方式
				unInstallLnk = Path.Combine(GetStartMenuDir(), unInstallLnkName);
				// The Start menu copy uses the same target, icon and arguments.
				CreateShortCut(targetPath, unInstallLnk, iconFullPath, arguments);
			}
		}

		public static void Restart()
		{
			// Runs shutdown through a hidden cmd.exe by writing to its redirected input. shutdown
			// -r -t 1 restarts the machine after one second, and the method returns without
			// waiting.
			Process p = new Process();
			p.StartInfo.FileName = "cmd.exe";
			p.StartInfo.UseShellExecute = false;
			p.StartInfo.RedirectStandardInput = true;
			p.StartInfo.RedirectStandardOutput = true;
			p.StartInfo.RedirectStandardError = true;
			p.StartInfo.CreateNoWindow = true;
			p.Start();
			p.StandardInput.WriteLine("shutdown -r -t 1");
		}
	}
}
