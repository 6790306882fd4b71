namespace Services.Models;

/// <summary>
/// Unit a distance is given in.
/// </summary>
public enum DistanceUOM
{
    Miles,
    Kilometers
}
