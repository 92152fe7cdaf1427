using AlbeDor.ViewModel.DialogWindows;
using Xunit;

namespace AlbeDor.Tests.ViewModel;

/// <summary>
/// The error report dialog sends once it has a message and a contact address.
/// </summary>
public class ErrorReportDialogVMTests
{
    [Fact]
    public void Report_CanBeSent_FromAnAddressWithALongTopLevelDomain()
    {
        var dialog = new ErrorReportDialogVM { Message = "The scene went dark." };

        dialog.Email = "jane@studio.lighting";

        Assert.True(dialog.SendReportCommand.CanExecute(null));
    }
}
