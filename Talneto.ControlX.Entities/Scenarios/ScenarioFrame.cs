namespace Talneto.ControlX.Entities.Scenarios
{
}
