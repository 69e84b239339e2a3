// Stands in for the phone's System.Windows.Data.BindingOperations (Silverlight).
using System;

namespace System.Windows.Data
{
    public static class BindingOperations
    {
        public static BindingExpressionBase SetBinding(DependencyObject target, DependencyProperty dp, BindingBase binding)
        {
            if (target == null) throw new ArgumentNullException("target");
            if (dp == null) throw new ArgumentNullException("dp");
            Binding b = binding as Binding;
            if (b == null) throw new ArgumentNullException("binding");
            BindingExpression expression = new BindingExpression(target, dp, b);
            target.SetBindingExpression(dp, expression);
            expression.Refresh();
            return expression;
        }
    }
}
