/*
 * Bindable notification item whose every setter skips equal values and otherwise raises
 * PropertyChanged with the property's name. Strings and the CTA action start null, GoToDetail
 * starts true, and no property has to be set before binding.
 */
using System;
using System.ComponentModel;
using SyleVel.D2CPlatform.Models.Enums;

namespace Services.Models;

public class NotificationModel : INotifyPropertyChanged
{
    private NotificationTypeEnum type;
    private string message;
    private string url;
    private string title;
    private string rightTitle;
    private string summary;
    private string sentence;
    private Action cta;
    private string ctaTitle;
    /// <summary>
    /// Starts true, so a notification goes to detail unless a caller turns it off; setting true
    /// again raises nothing.
    /// </summary>
    private bool goToDetail = true;

    /// <summary>
    /// Leaves every field at its initializer, so Message, Url, Title and the other strings read as
    /// null, not empty, until assigned.
    /// </summary>
    public NotificationModel()
    { }

    public event PropertyChangedEventHandler PropertyChanged;

    public NotificationTypeEnum Type
    {
        get => type;
        set
        {
            if (type == value)
            {
                return;
            }

            type = value;
            OnPropertyChanged(nameof(Type));
        }
    }

    public string Message
    {
        get => message;
        set
        {
            // Ordinal comparison is case-sensitive, so changing only the letter case raises a
            // change; null replacing null counts as equal and raises nothing.
            if (string.Equals(message, value, StringComparison.Ordinal))
            {
                return;
            }

            message = value;
            OnPropertyChanged(nameof(Message));
        }
    }

    public string Url
    {
        get => url;
        set
        {
            if (string.Equals(url, value, StringComparison.Ordinal))
            {
                return;
            }

            url = value;
            OnPropertyChanged(nameof(Url));
        }
    }

    public string Title
    {
        get => title;
        set
        {
            if (string.Equals(title, value, StringComparison.Ordinal))
            {
                return;
            }

            title = value;
            OnPropertyChanged(nameof(Title));
        }
    }

    public string RightTitle
    {
        get => rightTitle;
        set
        {
            if (string.Equals(rightTitle, value, StringComparison.Ordinal))
            {
                return;
            }

            rightTitle = value;
            OnPropertyChanged(nameof(RightTitle));
        }
    }

    public string Summary
    {
        get => summary;
        set
        {
            if (string.Equals(summary, value, StringComparison.Ordinal))
            {
                return;
            }

            summary = value;
            OnPropertyChanged(nameof(Summary));
        }
    }

    public string Sentence
    {
        get => sentence;
        set
        {
            if (string.Equals(sentence, value, StringComparison.Ordinal))
            {
                return;
            }

            sentence = value;
            OnPropertyChanged(nameof(Sentence));
        }
    }

    public Action CTA
    {
        get => cta;
        set
        {
            // Delegates compare by target and method, so assigning a different delegate instance
            // that wraps the same method on the same target raises no event.
            if (object.Equals(cta, value))
            {
                return;
            }

            cta = value;
            OnPropertyChanged(nameof(CTA));
        }
    }

    public string CTATitle
    {
        get => ctaTitle;
        set
        {
            if (string.Equals(ctaTitle, value, StringComparison.Ordinal))
            {
                return;
            }

            ctaTitle = value;
            OnPropertyChanged(nameof(CTATitle));
        }
    }

    public bool GoToDetail
    {
        get => goToDetail;
        set
        {
            if (goToDetail == value)
            {
                return;
            }

            goToDetail = value;
            OnPropertyChanged(nameof(GoToDetail));
        }
    }

    /// <summary>
    /// Protected so subclasses can raise change events with their own argument objects;
    /// PropertyChanged stays null until a listener subscribes.
    /// </summary>
    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
        PropertyChanged?.Invoke(this, eventArgs);
    }

    /// <summary>
    /// Wraps the name in new event args on each call, so each notification allocates one object.
    /// </summary>
    private void OnPropertyChanged(string propertyName)
    {
        OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
    }
}
