// Namespace Core.Events: TeamPanel and WaveIndicatorPanelBehaviour import it but use none of its
// types, so it only needs to exist.
namespace Core.Events
{
}
