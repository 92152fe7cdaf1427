/*
 * Carries export progress as an integer progress value and a message. The subclasses add nothing
 * but their type, except the scenario one, which adds a scenario name.
 */
namespace AlbeDor.Model.Services.ExportProjects;

public class ExportProgressArgs
{
    public int Progress { get; init; }
    public string Message { get; init; }
}

public class ScenarioProgressArgs : ExportProgressArgs 
{
    public string ScenarioName { get; init; }
}

public class RastersProgressArgs : ExportProgressArgs
{
    
}

public class DevicesProgressArgs : ExportProgressArgs
{
    
}

public class LampsProgressArgs : ExportProgressArgs
{
    
}

public class UniversesProgressArgs : ExportProgressArgs
{
    
}

public class CommonProgressArgs : ExportProgressArgs
{

}
