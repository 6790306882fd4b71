// Stand-in for the maker's shared library (not served): a policy term.
namespace SyleVel.D2CPlatform.Models.Enums;

public enum PolicyTerm
{
    Current,
    CurrentTerm = Current,
    Renewal
}
