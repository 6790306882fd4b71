// Stand-in for ReactiveUI.Fody (not served): the [Reactive] marker; PropertyChanged.Fody does the weaving.
namespace ReactiveUI.Fody.Helpers
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ReactiveAttribute : Attribute
    {
    }
}
