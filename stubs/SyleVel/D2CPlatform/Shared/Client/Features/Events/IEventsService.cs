// Stand-in for the maker's shared library (not served): app events.
namespace SyleVel.D2CPlatform.Shared.Client.Features.Events;

public interface IEventsService
{
}
