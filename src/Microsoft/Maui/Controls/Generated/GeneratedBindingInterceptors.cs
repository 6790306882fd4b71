/*
 * Decides whether a generated binding needs a setter, that is, whether values flow from the bound
 * target back to its source.
 */
using Microsoft.Maui.Controls;

// Binding Source Generator Setters & Interceptors
namespace Microsoft.Maui.Controls.Generated
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.Maui.Controls.BindingSourceGen, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "1.0.0.0")]
    static class GeneratedBindingInterceptors
    {
        /// <summary>
        /// With BindingMode.Default, the answer depends on the property's own DefaultBindingMode,
        /// so a property that defaults to TwoWay still gets a setter.
        /// </summary>
        private static bool ShouldUseSetter(BindingMode mode, BindableProperty bindableProperty) =>
            mode is BindingMode.OneWayToSource or BindingMode.TwoWay
                || mode == BindingMode.Default && bindableProperty.DefaultBindingMode is BindingMode.OneWayToSource or BindingMode.TwoWay;
        
        /// <summary>
        /// Without a property to consult, Default is treated as possibly writing back and always
        /// counts as needing a setter.
        /// </summary>
        private static bool ShouldUseSetter(BindingMode mode) =>
            mode is BindingMode.OneWayToSource or BindingMode.TwoWay
                or BindingMode.Default;
    }
}
