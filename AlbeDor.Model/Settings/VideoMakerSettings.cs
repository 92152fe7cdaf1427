/*
 * Holds the video export settings: an output resolution from RenderResolution and a frame rate.
 * The constructor registers both, sets them to 1024x768 at 25 fps and then calls
 * SubscriptionChanges.
 */
using System.Collections.Generic;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.Model.Render;

namespace AlbeDor.Model.Settings;

public class VideoMakerSettings : BaseSetting
{
    public VideoMakerSettings()
    {
        // The frame rate is edited as text and has no Minimum or Maximum set here, unlike the Fps
        // param in ApplicationSettings.
        Fps = new IntParam(AlbeDor.UI.Strings.Resources.VideoMaker_VideoFps, "VideoFps", ControlParamEnum.TextEdit);
        Resolution = new EnumParam(AlbeDor.UI.Strings.Resources.RenderToolParamName_Resolution, nameof(Resolution), typeof(RenderResolution));

        List.AddRange(new UniParam[]
        {
            Resolution,
            Fps
        });
        ToDefault();
        SubscriptionChanges();
    }
    
    public EnumParam Resolution { get; }
    public IntParam Fps { get; }

    public override void ToDefault()
    {
        Resolution.Value = RenderResolution.Res1024x768;
        Fps.Value = 25;
    }
}
