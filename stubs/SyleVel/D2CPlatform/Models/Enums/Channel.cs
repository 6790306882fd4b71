// Stand-in for the maker's shared library (not served): a policy's distribution channel.
namespace SyleVel.D2CPlatform.Models.Enums;

public enum Channel
{
    NotSet = 0,
    Agency,
    Agent = Agency,
    FieldSales,
    DirectToConsumer,
    Digital
}
