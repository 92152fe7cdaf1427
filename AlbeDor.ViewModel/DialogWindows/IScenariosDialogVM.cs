/*
 * NewOldEnabledScenarios pairs two sequences of strings.
 */
using System;
using System.Collections.Generic;

namespace AlbeDor.ViewModel.DialogWindows;

public interface IScenariosDialogVM
{
    Tuple<IEnumerable<string>, IEnumerable<string>> NewOldEnabledScenarios { get; set; }
}
