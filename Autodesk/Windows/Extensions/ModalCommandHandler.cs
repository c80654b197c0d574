using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Ribbon.Extensions;

using System;
using System.Windows.Input;

namespace Autodesk.Windows.Extensions
{
    /// <summary>
    /// Represents a command handler that implements the Model-View-Command (MVC) pattern
    /// and supports modal pause and respose.
    /// </summary>
    /// <remarks>This is inherently MTA compatible.</remarks>
    public abstract class ModalCommandHandler : ICommand
    {
        #region Private implemetation

        // This is a global settings. It should be set before any of the commands are first instantiated.
        static ModalCommandHandler() { RibbonEventManager.QueryCanExecute = true; }

        #endregion

        #region Constructors

        /// <summary>
        /// New handlers start modal, so their enabled state follows
        /// RibbonEventManager.IsQuiescentDocument.
        /// </summary>
        public ModalCommandHandler()
        {
            this.IsModal = true;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Indicates whether or not the command is modal and behaves respectively in its <see cref="CanExecute(object)"/> implementation.
        /// </summary>
        /// <value><c>true</c> by default.</value>
        /// <seealso cref="CanExecute(object)" />
        /// <seealso cref="RibbonEventManager.IsQuiescentDocument" />
        /// <seealso cref="RibbonEventManager.QueryCanExecute" />
        public virtual bool IsModal { get; set; }

        #endregion

        #region Protected auxilliary properties

        /// <summary>
        /// This is null when no document is open.
        /// </summary>
        protected static Autodesk.AutoCAD.EditorInput.Editor Editor => Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor;

        #endregion

        #region Protected methods

        /// <summary>
        /// Modal commands report RibbonEventManager.IsQuiescentDocument. Non-modal ones always
        /// return true.
        /// </summary>
        public virtual bool CanExecute(object parameter) => IsModal ? RibbonEventManager.IsQuiescentDocument : true;

        #endregion

        #region CanExecuteChanged event handling and management

        /// <summary>
        /// Not implemented, as the <seealso cref="RibbonEventManager.RibbonUpdated"/> event is static
        /// and addresses all commands. It makes no sense in this instance to register individual commands and
        /// fire events. 
        /// </summary>
        public event EventHandler CanExecuteChanged;

        #endregion

        #region Execute

        /// <summary>
        /// Derived handlers must supply the action to run.
        /// </summary>
        public abstract void Execute(object parameter);

        #endregion
    }

    /// <summary>
    /// Represents a command handler that implements the Model-View-Command (MVC) pattern
    /// and supports modal pause and respose. Instances can be created at any time.
    /// </summary>
    /// <remarks>This is MTA compatible if the delegates are safe and designed to be MTA compatible.</remarks>
    public class ModalRibbonItemCommandHandler : ModalCommandHandler
    {
        #region Private state

        /// <summary>
        /// Either delegate may be null. Without an action, Execute does nothing. Without a
        /// predicate, CanExecute falls back to the modal check.
        /// </summary>
        Action<object> commandHandler = null;
        Func<object, bool> canExecute = null;

        #endregion

        #region Constructors

        /// <summary>
        /// A supplied canExecute replaces the modal check entirely, whatever IsModal holds.
        /// </summary>
        public ModalRibbonItemCommandHandler(Action<object> commandHandler = null, Func<object, bool> canExecute = null) 
        {
            this.commandHandler = commandHandler;
            this.canExecute = canExecute;
        }

        #endregion

        #region Private state

        /// <summary>
        /// Call the supplied implementation if it was set, or the base class in that order.
        /// Most users will not specify the <paramref name="canExecute"/> delegate while creating <see cref="ModalRibbonItemCommandHandler"/>,
        /// and should simply use <see cref="ModalCommandHandler"/>.
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool CanExecute(object parameter) => canExecute != null ? canExecute(parameter) : base.CanExecute(parameter);

        #endregion

        #region Execute

        public override void Execute(object parameter)
        {
            commandHandler?.Invoke(parameter);
        }

        #endregion
    }
}
