/*
 * Gathers file pickers, confirmation dialogs and notifications behind one object tied to a single
 * TopLevel. The constructor builds one helper per kind from that TopLevel. Each public method
 * passes its arguments unchanged to the matching helper and returns that helper's result.
 */
using Avalonia.Controls;
using Avalonia.Controls.Notifications;
using Avalonia.Platform.Storage;
using AlbeDor.ShaderEditor.Services.Dialogs.ConfirmDialogs;
using AlbeDor.ShaderEditor.Services.Dialogs.Notifications;
using AlbeDor.ShaderEditor.Services.FileDialogs;
using System;
using System.Threading.Tasks;

namespace AlbeDor.ShaderEditor.Services.Dialogs;

public class DialogService
{
	private TopLevel _topLevel;
	private FileDialogService _fileDialogService;
	private ConfirmsDialogService _confirmsDialogService;
	private NotificationsService _notificationService;

	public DialogService(TopLevel topLevel)
	{
		_topLevel = topLevel;
		// All three helpers get the same TopLevel, so pickers, dialogs and notifications attach to
		// the same window.
		_fileDialogService = new FileDialogService(topLevel);
		_confirmsDialogService = new ConfirmsDialogService(topLevel);
		_notificationService = new NotificationsService(topLevel);
	}

	/// <summary>
	/// Returns null when nothing is picked or when no TopLevel was given.
	/// </summary>
	public async Task<IStorageFile?> OpenFileDialog(string title)
	{
		return await _fileDialogService.OpenFileDialog(title);
	}

	public async Task<IStorageFile?> SaveFileDialog(string filename)
	{
		return await _fileDialogService.SaveFileDialog(filename);
	}

	public async Task<ConfirmDialogResult> ConfirmYesNoCancelDialog(string title, string message)
	{
		return await _confirmsDialogService.ShowYesNoCancelConfirmDialog(title, message);
	}

	/// <summary>
	/// Does not wait; the notification manager shows and expires the message on its own.
	/// </summary>
	public void ShowNotification(string message, NotificationType type)
	{
		_notificationService.ShowNotification(message, type);
	}
}
