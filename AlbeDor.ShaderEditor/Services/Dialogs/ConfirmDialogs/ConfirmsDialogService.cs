/*
 * Shows a yes/no/cancel confirmation through DialogHost, using a view model built from the title
 * and message, and maps whatever the dialog returns onto a ConfirmDialogResult.
 */
using Avalonia.Controls;
using Avalonia.Controls.Notifications;
using DialogHostAvalonia;
using System;
using System.Reactive;
using System.Threading.Tasks;

namespace AlbeDor.ShaderEditor.Services.Dialogs.ConfirmDialogs;

public class ConfirmsDialogService
{
	private TopLevel _topLevel;

	public ConfirmsDialogService(TopLevel topLevel)
	{
		_topLevel = topLevel;
	}

	public async Task<ConfirmDialogResult> ShowYesNoCancelConfirmDialog(string title, string message)
	{
		var result = await DialogHost.Show(new ConfirmYesNoCancelViewModel(title, message));

		// A dismissed dialog, or any result that is not a ConfirmDialogResult (null included),
		// becomes Cancel.
		return result as ConfirmDialogResult? ?? ConfirmDialogResult.Cancel;
	}

	public async Task<ConfirmDialogResult> ShowOkCancelConfirmDialog(string title, string message)
	{
		return ConfirmDialogResult.Yes;
	}
}
