/*
 * Generic counterpart that records only the action's method name as the App Center event, without
 * target or parameter, before the base command runs the action.
 */
using System;
using Microsoft.AppCenter.Analytics;
using Prism.Commands;

namespace SymeNix.Commands
{
    public sealed class AnalyticsDelegateCommand<T> : DelegateCommand<T>
    {
        private readonly Action<T> _executeMethod;

        public AnalyticsDelegateCommand(Action<T> executeMethod) : base(executeMethod)
        {
            _executeMethod = executeMethod;
        }

        protected override void Execute(object parameter)
        {
            Analytics.TrackEvent(_executeMethod.Method?.Name);

            base.Execute(parameter);
        }
    }
}
