// Stand-in for DevExpress.XamarinForms.Core.Internal (package DevExpress.XamarinForms.Core, not served here):
// the bindable-property factory and the highlight marker that 001's PickerEx and DatePickerEx use.
using System;
using System.Linq.Expressions;
using Xamarin.Forms;

namespace DevExpress.XamarinForms.Core.Internal
{
    /// <summary>
    /// Marks editors that have highlighted (focused) border and background settings.
    /// </summary>
    public interface IHighlightable
    {
    }

    /// <summary>
    /// Creates bindable properties named after the property an expression selects.
    /// </summary>
    public class BindingUtils
    {
        public static BindingUtils Instance { get; } = new BindingUtils();

        /// <summary>
        /// <paramref name="property"/> selects the CLR property (<c>o => o.BorderColor</c>); its name becomes the
        /// bindable property's name, <typeparamref name="TOwner"/> its declaring type.
        /// </summary>
        public BindableProperty CreateBindableProperty<TOwner, TValue>(Expression<Func<TOwner, TValue>> property, TValue defaultValue)
        {
            var body = property.Body is UnaryExpression conversion ? conversion.Operand : property.Body;
            if (!(body is MemberExpression member))
            {
                throw new ArgumentException("The expression must select a property.", nameof(property));
            }
            return BindableProperty.Create(member.Member.Name, typeof(TValue), typeof(TOwner), defaultValue);
        }
    }
}
