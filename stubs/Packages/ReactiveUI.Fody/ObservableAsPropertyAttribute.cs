// Stand-in for ReactiveUI.Fody (not served): the [ObservableAsProperty] marker (marked properties have their own bodies).
namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ObservableAsPropertyAttribute : Attribute
    {
    }
}
