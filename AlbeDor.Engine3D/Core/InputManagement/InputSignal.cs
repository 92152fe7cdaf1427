namespace AlbeDor.CommonEntities.Input;

/// <summary>
/// One input event as the engine hands it on: the event, the game-mode parameters in force and
/// whether only the crystal-ball camera may be used.
/// </summary>
public class InputSignal
{
    public InputSignal(InputEventsArgs args, GameModeParameters gameModeParameters, bool useCrystalBallCameraTypeOnly)
    {
        Args = args;
        GameModeParameters = gameModeParameters;
        UseCrystalBallCameraTypeOnly = useCrystalBallCameraTypeOnly;
    }

    public InputEventsArgs Args { get; }

    public GameModeParameters GameModeParameters { get; }

    public bool UseCrystalBallCameraTypeOnly { get; }
}

/// <summary>
/// Game (fly-through) mode settings: the mode number, the top speed and whether releasing a key
/// stops at once instead of braking.
/// </summary>
public readonly struct GameModeParameters
{
    public GameModeParameters(int gameModeNumber, float speed, bool stopImmediately)
    {
        GameModeNumber = gameModeNumber;
        Speed = speed;
        StopImmediately = stopImmediately;
    }

    public int GameModeNumber { get; }

    public float Speed { get; }

    public bool StopImmediately { get; }
}
