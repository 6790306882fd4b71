/*
 * Holds a geocoded place and an autocomplete response as bindable models that raise
 * PropertyChanged only when a value really changes. Every setter compares first and returns early
 * on an equal value. Changing OrigID, Latitude or Longitude also raises a change for the name
 * MustLoadDetail, which no property here defines, so listeners watching that name learn that the
 * place's identity or position moved. GeoCodeAutoCompleteResult pairs a status string with the
 * list of locations.
 */
using System.ComponentModel;

namespace Services.Models;

public class GeoCodeLocation : INotifyPropertyChanged
{
    private double latitude;
    private double longitude;
    private double startingLatitude;
    private double startingLongitude;
    private double distanceNumber;
    private string origId = string.Empty;
    private string mainText = string.Empty;
    private string secondaryText = string.Empty;
    private string distanceString = string.Empty;
    private DistanceUOM distanceUnitOfMeasure;

    /// <summary>
    /// Null until a listener subscribes; OnPropertyChanged checks for that before invoking.
    /// </summary>
    public event PropertyChangedEventHandler PropertyChanged;

    public string OrigID
    {
        get => origId;
        set
        {
            if (string.Equals(origId, value, StringComparison.Ordinal))
            {
                return;
            }

            origId = value;
            // Raised before the OrigID notice itself, and after the field is stored, so a listener
            // on MustLoadDetail already sees the new ID.
            OnPropertyChanged("MustLoadDetail");
            OnPropertyChanged(nameof(OrigID));
        }
    }

    public string MainText
    {
        get => mainText;
        set
        {
            if (string.Equals(mainText, value, StringComparison.Ordinal))
            {
                return;
            }

            mainText = value;
            OnPropertyChanged(nameof(MainText));
        }
    }

    public string SecondaryText
    {
        get => secondaryText;
        set
        {
            if (string.Equals(secondaryText, value, StringComparison.Ordinal))
            {
                return;
            }

            secondaryText = value;
            OnPropertyChanged(nameof(SecondaryText));
        }
    }

    public double Latitude
    {
        get => latitude;
        set
        {
            // Exact double comparison: NaN never equals itself, so assigning NaN raises events
            // every time, while 0.0 and -0.0 count as equal and raise none.
            if (latitude == value)
            {
                return;
            }

            latitude = value;
            OnPropertyChanged("MustLoadDetail");
            OnPropertyChanged(nameof(Latitude));
        }
    }

    public double Longitude
    {
        get => longitude;
        set
        {
            if (longitude == value)
            {
                return;
            }

            longitude = value;
            OnPropertyChanged("MustLoadDetail");
            OnPropertyChanged(nameof(Longitude));
        }
    }

    public double StartingLatitude
    {
        get => startingLatitude;
        set
        {
            if (startingLatitude == value)
            {
                return;
            }

            startingLatitude = value;
            OnPropertyChanged(nameof(StartingLatitude));
        }
    }

    public double StartingLongitude
    {
        get => startingLongitude;
        set
        {
            if (startingLongitude == value)
            {
                return;
            }

            startingLongitude = value;
            OnPropertyChanged(nameof(StartingLongitude));
        }
    }

    public double DistanceNumber
    {
        get => distanceNumber;
        set
        {
            if (distanceNumber == value)
            {
                return;
            }

            distanceNumber = value;
            OnPropertyChanged(nameof(DistanceNumber));
        }
    }

    public string DistanceString
    {
        get => distanceString;
        set
        {
            if (string.Equals(distanceString, value, StringComparison.Ordinal))
            {
                return;
            }

            distanceString = value;
            OnPropertyChanged(nameof(DistanceString));
        }
    }

    public DistanceUOM DistanceUnitOfMeasure
    {
        get => distanceUnitOfMeasure;
        set
        {
            if (distanceUnitOfMeasure == value)
            {
                return;
            }

            distanceUnitOfMeasure = value;
            OnPropertyChanged(nameof(DistanceUnitOfMeasure));
        }
    }

    /// <summary>
    /// Runs each value through the property setters, which compare against the field defaults;
    /// destLat 0, for example, leaves latitude unchanged and raises nothing. DistanceNumber and
    /// DistanceString are not set here and stay 0 and empty.
    /// </summary>
    public GeoCodeLocation(string mainText = "", string secondaryText = "", double destLat = 0, double destLon = 0, string origID = "", double refLat = 0, double refLon = 0, DistanceUOM distanceUnitOfMeasure = DistanceUOM.Miles)
    {
        OrigID = origID;
        // Without a main text, the coordinates become the label in the current culture's n6
        // format: destLat 12.5 and destLon -3.25 give "12.500000, -3.250000" in an English
        // culture.
        MainText = string.IsNullOrEmpty(mainText) ? destLat.ToString("n6") + ", " + destLon.ToString("n6") : mainText;
        SecondaryText = secondaryText;
        Latitude = destLat;
        Longitude = destLon;
        StartingLatitude = refLat;
        StartingLongitude = refLon;
        DistanceUnitOfMeasure = distanceUnitOfMeasure;
    }

    /// <summary>
    /// Protected so derived classes can raise a prepared PropertyChangedEventArgs; the string
    /// overload below wraps names into new args.
    /// </summary>
    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
        PropertyChanged?.Invoke(this, eventArgs);
    }

    private void OnPropertyChanged(string propertyName)
    {
        OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }
}

/// <summary>
/// The primary constructor values seed the backing fields directly, so construction raises no
/// events.
/// </summary>
public class GeoCodeAutoCompleteResult(string status, List<GeoCodeLocation> locations) : INotifyPropertyChanged
{
    private string status = status;
    private List<GeoCodeLocation> locations = locations;

    public event PropertyChangedEventHandler PropertyChanged;

    public string Status
    {
        get => status;
        set
        {
            if (string.Equals(status, value, StringComparison.Ordinal))
            {
                return;
            }

            status = value;
            OnPropertyChanged(nameof(Status));
        }
    }

    public List<GeoCodeLocation> Locations
    {
        get => locations;
        set
        {
            // For a List this is reference equality: assigning the same list instance raises
            // nothing, and adding to or removing from the current list never raises Locations.
            if (object.Equals(locations, value))
            {
                return;
            }

            locations = value;
            OnPropertyChanged(nameof(Locations));
        }
    }

    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
        PropertyChanged?.Invoke(this, eventArgs);
    }

    private void OnPropertyChanged(string propertyName)
    {
        OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }
}
