namespace AlbeDor.Model.Entities.Drawable;

// Lamp kinds named by the property grid's lamp view model (LampVM), which serves them as lamps.

public class LCPoint : LCLamp
{
}

public class LCConnectorPoint : LCLamp
{
}

public class LCCustomSensor : LCLamp
{
}

public class LCCustomPointLamp : LCCustomLamp
{
}

public class LCCustomLinearLamp : LCCustomLamp
{
}

public class LCCustomSurfaceLamp : LCCustomLamp
{
}
