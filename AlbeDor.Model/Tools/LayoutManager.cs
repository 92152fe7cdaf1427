/*
 * Saves and restores the layouts of a dock manager and a toolbar manager as XML files, one file
 * for each manager and room, in the application layouts folder. Init registers the two managers
 * with their file-name prefixes. SaveLayouts writes each one through SaveLayoutToStream.
 * LoadLayout reads the room's file if it exists and otherwise falls back to an embedded resource
 * with the same file name. A failed restore from a file deletes that file and retries from the
 * resource, and a flag stops any further retries.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using AlbeDor.Global;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Exceptions;
using AlbeDor.UI.ResourcesEmbedded;
using NLog;

namespace AlbeDor.Model.Tools
{
	public class LayoutManager : ILayoutManager
	{
		private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Окна, которые могут открываться и закрываться, должны быть включены в этот словарь
		/// </summary>
		private readonly Dictionary<object, string> _layoutToPrefixMap;

		private bool _isInit;
		/// <summary>
		/// True only while a resource stream is being restored. RestoreLayout checks it so that a
		/// failing resource is only logged and does not start another delete-and-retry.
		/// </summary>
		private bool _restoringFromResource;
		private readonly string _dockLayoutPrefix;
		private readonly string _toolbarLayoutPrefix;

		/// <summary>
		/// The default prefixes produce names such as DockLayout, then the room text, then .xml.
		/// </summary>
		public LayoutManager()
		{
			LCFileManager.CreateIfNotExist(LCFileManager.ApplicationLayoutsFolderPath, FileAttributes.Directory);
			_layoutToPrefixMap = new Dictionary<object, string>();
			_dockLayoutPrefix = "Dock";
			_toolbarLayoutPrefix = "DefaultToolbar";
		}

		public LayoutManager(string dockLayoutPrefix, string toolbarLayoutPrefix)
			: this()
		{
			_dockLayoutPrefix = dockLayoutPrefix;
			_toolbarLayoutPrefix = toolbarLayoutPrefix;
		}

		/// <summary>
		/// Both managers are required. Calling this a second time with the same objects makes
		/// Dictionary.Add throw, because they are already keys.
		/// </summary>
		public void Init(dynamic dockLayoutManager, dynamic toolBarLayoutManager)
		{
			if ( dockLayoutManager == null )
				throw new ArgumentNullException(nameof(dockLayoutManager));

			if ( toolBarLayoutManager == null )
				throw new ArgumentNullException(nameof(toolBarLayoutManager));

			// This is set before the Add calls, so a duplicate-key exception still leaves the
			// manager marked as initialized.
			_isInit = true;

			_layoutToPrefixMap.Add(dockLayoutManager, _dockLayoutPrefix);
			_layoutToPrefixMap.Add(toolBarLayoutManager, _toolbarLayoutPrefix);
		}

		/// <summary>
		/// Удаление файлов с разметками подок
		/// </summary>
		public void DeleteLayouts(Rooms.Rooms room)
		{
			// Only the files on disk are removed. The embedded resources remain, so the next
			// LoadLayout for this room falls back to them.
			_layoutToPrefixMap.ForEach(pair => DeleteFile(room, pair.Value));
		}

		/// <summary>
		/// Восстановление состояния подок при открытии проекта
		/// </summary>
		public void LoadLayout(Rooms.Rooms room)
		{
			Stopwatch _ = Stopwatch.StartNew();
			foreach ( KeyValuePair<object, string> pair in _layoutToPrefixMap )
			{
				dynamic panel = pair.Key;
				string prefix = pair.Value;
				string fileName = GetFullFileName(room, prefix);
				if ( File.Exists(fileName) )
				{
					ReadFile(room, fileName, panel, prefix);
				}
				else
				{
					RestoreLayoutFromResource(room, panel, prefix);
				}
			}
		}

		/// <summary>
		/// Сохранение состояния подок при закрытии проекта
		/// </summary>
		public void SaveLayouts(Rooms.Rooms room)
		{
			if ( !_isInit )
				return;

			foreach ( KeyValuePair<object,string> pair in _layoutToPrefixMap )
			{
				dynamic layoutManager = pair.Key;
				string prefix = pair.Value;
				// WriteToFile opens with FileMode.Create, which replaces any earlier file for this
				// room and prefix.
				WriteToFile(GetFullFileName(room, prefix), layoutManager);
			}
		}

		private void RestoreLayoutFromResource(Rooms.Rooms room, dynamic panel, string prefix)
		{
			_restoringFromResource = true;
			try
			{
				// The resource is looked up by the bare file name, without the folder path.
				using ( Stream s = ResourceHelper.GetResource(GetFileName(room, prefix)) )
				{
					RestoreLayout(s, room, panel, prefix);
				}
			}
			finally
			{
				_restoringFromResource = false;
			}
		}

		private void RestoreLayout(Stream s, Rooms.Rooms room, dynamic panel, string prefix)
		{
			if ( panel == null )
			{
				throw new LayoutManagerException($"Panel is null. Prefix={prefix}");
			}

			// Invoke blocks until the restore has run on the dispatcher thread, so the caller's
			// using block keeps the stream open while it is read.
			Application.Current.Dispatcher.Invoke(() =>
			{
				try
				{
					panel.RestoreLayoutFromStream(s);
				}
				catch ( Exception e )
				{
					_logger.Error(e);
					// This prevents endless recursion: the retry below sets the flag, so a second
					// failure stops here.
					if ( _restoringFromResource )
						return;
					// The unreadable saved file is removed so that later loads go straight to the
					// resource.
					DeleteFile(room, prefix);
					RestoreLayoutFromResource(room, panel, prefix);
				}
			});
		}

		private void DeleteFile(Rooms.Rooms room, string prefix)
		{
			string fileName = GetFullFileName(room, prefix);
			try
			{
				if ( File.Exists(fileName) )
				{
					File.Delete(fileName);
				}
			}
			catch ( Exception e )
			{
				// Delete errors are only logged, and the caller still goes on to the resource
				// fallback.
				_logger.Error(e);
			}
		}

		private void ReadFile(Rooms.Rooms room, string fileName, dynamic panel, string prefix)
		{
			try
			{
				using ( FileStream s = new FileStream(fileName, FileMode.Open, FileAccess.Read) )
				{
					RestoreLayout(s, room, panel, prefix);
				}
			}
			catch ( Exception e )
			{
				// Errors opening the file, or a null panel, are logged here, and that panel keeps
				// its current layout.
				_logger.Error(e);
			}
		}

		private void WriteToFile(string fileName, dynamic layoutsObj)
		{
			Application.Current.Dispatcher.Invoke(() =>
			{
				try
				{
					using ( FileStream s = new FileStream(fileName, FileMode.Create, FileAccess.Write) )
					{
						layoutsObj.SaveLayoutToStream(s);
					}
				}
				catch ( Exception e )
				{
					_logger.Error(e);
				}
			});
		}

		private string GetFileName(Rooms.Rooms room, string prefix) => $"{prefix}Layout{room.ToString()}.xml";

		/// <summary>
		/// For example, the prefix Dock and a room whose text is X give the layouts folder path, a
		/// backslash, then DockLayoutX.xml.
		/// </summary>
		private string GetFullFileName(Rooms.Rooms room, string prefix) => LCFileManager.ApplicationLayoutsFolderPath +"\\" + GetFileName(room, prefix);
	}
}
