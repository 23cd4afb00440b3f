/*
 * Wraps a Prism delegate command so that each execution first records an App Center analytics
 * event and then runs the stored action through the base command.
 */
using System;
using System.Linq;
using Microsoft.AppCenter.Analytics;
using Prism.Commands;

namespace SymeNix.Commands
{
    public sealed class AnalyticsDelegateCommand : DelegateCommand
    {
        private readonly Action _executeMethod;

        public AnalyticsDelegateCommand(Action executeMethod) : base(executeMethod)
        {
            _executeMethod = executeMethod;
        }

        public AnalyticsDelegateCommand(Action executeMethod, Func<bool> canExecuteMethod) : base(executeMethod, canExecuteMethod)
        {
            _executeMethod = executeMethod;
        }

        protected override void Execute(object parameter)
        {
            // The target's text is cut after its last dot, so target A.B.HomeViewModel, method
            // Save and a null parameter give "HomeViewModel:Save:".
            string eventName = $"{_executeMethod.Target?.ToString()?.Split('.')?.Last()}:{_executeMethod.Method?.Name}:{parameter}";
            Analytics.TrackEvent(eventName);

            base.Execute(parameter);
        }
    }
}
