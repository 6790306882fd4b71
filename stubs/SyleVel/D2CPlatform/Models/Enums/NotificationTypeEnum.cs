// Stand-in for the maker's shared library (not served): the kind of a notification entry.
namespace SyleVel.D2CPlatform.Models.Enums;

public enum NotificationTypeEnum
{
    General,
    Payment,
    Policy,
    Roadside
}
