/*
 * Project-level settings for game mode: a speed from 1 to 100 with a default of 40, and a flag to
 * stop immediately, which defaults to false.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.Engine3D.Core.Selection;
using AlbeDor.Engine3D.Resources;
using ResourcesUI = AlbeDor.UI.Strings.Resources;

namespace AlbeDor.Engine3D.Core.Settings;

public class GameModeSettings : BaseSetting
{
    public GameModeSettings()
    {
        Location = SettingsLocation.Project;
             
        Speed = new IntParam(Resources.Resources.Speed, nameof(Speed), ControlParamEnum.TextEditorWithMask)
        {
            Minimum = 1,
            Maximum = 100,
        };

        StopImmediately = new BoolParam(Resources.Resources.StopImmediately, nameof(StopImmediately), ControlParamEnum.CheckEdit);
            
        // Parameters must be in List to take part in the base class's list-driven handling.
        List.AddRange(new UniParam[]
        {
            StopImmediately, Speed
        });
            
        // Defaults are assigned before SubscriptionChanges is called.
        ToDefault();
        SubscriptionChanges();
    }

    public IntParam Speed { get; }
    
    public BoolParam StopImmediately { get; }

    public override void ToDefault()
    {
        Speed.Value = 40;
        StopImmediately.Value = false;
    }
}
