using System;
using System.Windows.Input;
using FenriVo.Utility.System;

namespace FenriVo.ViewModel.Input;

/// <summary>
/// Implements the <see cref="ICommand"/> interface.
/// </summary>
public sealed class Command : ICommand
{
    // properties

    private readonly Action<object> execute;
    private readonly Func<object, bool> canExecute;

    // construction

    /// <summary>
    /// Creates a new <see cref="Command"/> instance.
    /// </summary>
    /// <param name="execute">
    /// Specifies the multi-cast delegate of the command's execution method.
    /// </param>
    public Command(
        Action<object> execute) : this(
            execute, null)
    {
    }

    /// <summary>
    /// Creates a new <see cref="Command"/> instance.
    /// </summary>
    /// <param name="execute">
    /// Specifies the multi-cast delegate of the command's execution method.
    /// </param>
    /// <param name="canExecute">
    /// Specifies the multi-cast delegate of the command's validation method.
    /// If <see langword="null"/>, no validation will occur.
    /// </param>
    public Command(
        Action<object> execute,
        Func<object, bool> canExecute)
    {
        // Only execute is checked; a null canExecute is accepted and makes the command always
        // runnable.
        execute.ThrowIfNull(nameof(execute));

        this.execute = execute;
        this.canExecute = canExecute;
    }

    // events

    /// <summary>
    /// Occurs when changes occur that affect whether or not the command should execute.
    /// </summary>
    public event EventHandler CanExecuteChanged;

    // methods

    /// <summary>
    /// Raises the <see cref="CanExecuteChanged"/> event.
    /// </summary>
    public void RaiseCanExecuteChanged()
    {
        // This event is raised only here, so callers must invoke this method whenever the can-run
        // state changes, or bound controls keep a stale enabled state.
        CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Defines the method that determines whether the command can execute in its current state.
    /// </summary>
    /// <returns>
    /// <see langword="true"/> if this command can be executed; otherwise, <see langword="false"/>.
    /// </returns>
    public bool CanExecute()
    {
        // The parameterless overloads pass null, so both delegates must accept a null argument.
        return CanExecute(null);
    }

    /// <summary>
    /// Defines the method that determines whether the command can execute in its current state.
    /// </summary>
    /// <param name="parameter">
    /// Specifies data used by the command.
    /// If the command does not require data to be passed, this object can be set to <see langword="null"/>.
    /// </param>
    /// <returns>
    /// <see langword="true"/> if this command can be executed; otherwise, <see langword="false"/>.
    /// </returns>
    public bool CanExecute(object parameter)
    {
        // Short-circuits so that a missing validation delegate means true for every parameter,
        // including null.
        return canExecute is null || canExecute(parameter);
    }

    /// <summary>
    /// Defines the method to be called when the command is invoked.
    /// </summary>
    public void Execute()
    {
        Execute(null);
    }

    /// <summary>
    /// Defines the method to be called when the command is invoked.
    /// </summary>
    /// <param name="parameter">
    /// Specifies data used by the command.
    /// If the command does not require data to be passed, this object can be set to <see langword="null"/>.
    /// </param>
    public void Execute(object parameter)
    {
        // The action runs without consulting CanExecute, so direct callers check it first
        // themselves.
        execute(parameter);
    }
}
