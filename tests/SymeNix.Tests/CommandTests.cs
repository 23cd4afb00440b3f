/*
 * Checks AnalyticsDelegateCommand through ICommand: CanExecute follows the supplied predicate each
 * time it is asked, Execute runs the action, and the generic form passes its parameter through.
 */
using System.Windows.Input;
using SymeNix.Commands;
using Xunit;

namespace SymeNix.Tests
{
    /// <summary>Every button of the app runs through AnalyticsDelegateCommand.</summary>
    public class CommandTests
    {
        [Fact]
        public void CommandRunsItsActionAndFollowsItsCanExecute()
        {
            var runs = 0;
            var allowed = false;
            // The predicate captures allowed, so flipping it changes the next CanExecute answer.
            ICommand command = new AnalyticsDelegateCommand(() => runs++, () => allowed);
            Assert.False(command.CanExecute(null));
            allowed = true;
            Assert.True(command.CanExecute(null));
            command.Execute(null);
            Assert.Equal(1, runs);

            string received = null;
            ICommand typed = new AnalyticsDelegateCommand<string>(value => received = value);
            typed.Execute("08000000000");
            Assert.Equal("08000000000", received);
        }
    }
}
