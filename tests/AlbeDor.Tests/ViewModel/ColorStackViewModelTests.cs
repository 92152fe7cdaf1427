/*
 * Builds a colour stack holding one red colour and runs its copy command on the first item. It
 * then checks that PasteEnabled is true and that a PropertyChanged event names it.
 */
using AlbeDor.CommonEntities.Color;
using AlbeDor.Model.Utils.Collections;
using AlbeDor.ViewModel.Controls;
using Xunit;

namespace AlbeDor.Tests.ViewModel;

/// <summary>
/// The colour stack of an effect's panel: copying a colour enables pasting.
/// </summary>
public class ColorStackViewModelTests
{
    [Fact]
    public void CopyingAColour_TellsTheBindingThatPasteIsEnabled()
    {
        var stack = new ColorStackViewModel(new CompositeColorList([CompositeColor.RedColor]), null!);
        var changed = new List<string?>();
        // Every property name raised is recorded, so the test can see what a binding would be
        // told.
        stack.PropertyChanged += (_, e) => changed.Add(e.PropertyName);

        stack.CopyColor.Execute(stack.ColorItemsVm[0]);

        Assert.True(stack.PasteEnabled);
        Assert.Contains(nameof(ColorStackViewModel.PasteEnabled), changed);
    }
}
