using System;
using System.Collections.Generic;
using ILVSLib;
using ILVSLib.Notifications;

namespace bririzoDrawings
{
    /// <summary>
    /// What an undo is asked with (null: undo the last entry).
    /// </summary>
    public interface IUndoInfo
    {
    }

    /// <summary>
    /// An undoable step. It is recorded, with its undo data, in the list it was created for.
    /// </summary>
    public interface IAction
    {
        /// <summary>
        /// The list the action is recorded in.
        /// </summary>
        IActionsList Actions { get; }

        /// <summary>
        /// Reverts the step; undoData is what was recorded with it.
        /// </summary>
        void Undo(object undoData);
    }

    /// <summary>
    /// An undo list: the last recorded action is undone first.
    /// </summary>
    public interface IActionsList
    {
        bool HasItems { get; }
        int Count { get; }

        /// <summary>
        /// Records a done action with the data its undo needs. Unless silent, the application is
        /// told so that sheets set their undo button.
        /// </summary>
        void Add(IAction action, object undoData, bool silent);

        /// <summary>
        /// Undoes the last recorded action.
        /// </summary>
        void Undo(IUndoInfo undoInfo);
    }

    /// <summary>
    /// Parameters every action is created with.
    /// </summary>
    public class ActionParams
    {
        public IActionsList ParentActionsList { get; set; }
    }

    /// <summary>
    /// Base of the actions: keeps the list the action belongs to.
    /// </summary>
    public abstract class ActionBase : IAction
    {
        protected ActionBase(ActionParams prms)
        {
            Actions = prms.ParentActionsList;
        }

        public IActionsList Actions { get; private set; }

        public abstract void Undo(object undoData);
    }

    /// <summary>
    /// An undo list. A list is an action too: a local list (e.g. all copies of one duplicate
    /// session) is added to its parent as one entry and undone as a whole, last step first.
    /// </summary>
    public class ActionsList : IActionsList, IAction
    {
        readonly List<KeyValuePair<IAction, object>> m_Items = new List<KeyValuePair<IAction, object>>();

        public ActionsList(IActionsList parentActionsList)
        {
            ParentActionsList = parentActionsList;
        }

        public IActionsList ParentActionsList { get; private set; }

        public IActionsList Actions { get { return ParentActionsList; } }

        public bool HasItems { get { return m_Items.Count > 0; } }

        public int Count { get { return m_Items.Count; } }

        /// <summary>
        /// Creates an action of the given type (a class with a constructor taking its params).
        /// </summary>
        public static IAction CreateAction(Type actionType, ActionParams prms)
        {
            return (IAction)Activator.CreateInstance(actionType, prms);
        }

        public void Add(IAction action, object undoData, bool silent)
        {
            m_Items.Add(new KeyValuePair<IAction, object>(action, undoData));
            if (!silent) UndoStateChanged();
        }

        public void Undo(IUndoInfo undoInfo)
        {
            if (m_Items.Count == 0) return;
            var item = m_Items[m_Items.Count - 1];
            m_Items.RemoveAt(m_Items.Count - 1);
            try
            {
                item.Key.Undo(item.Value);
            }
            finally
            {
                UndoStateChanged();
            }
        }

        /// <summary>
        /// As an entry of its parent: undoes every recorded step, last first.
        /// </summary>
        void IAction.Undo(object undoData)
        {
            while (m_Items.Count > 0)
            {
                var item = m_Items[m_Items.Count - 1];
                m_Items.RemoveAt(m_Items.Count - 1);
                item.Key.Undo(item.Value);
            }
        }

        static void UndoStateChanged()
        {
            NotificationsManager.SendNotification(new ApplicationNotificationMessage(ApplicationNotificationCode.Linuxtest));
        }
    }

    /// <summary>
    /// The deletions of one delete-selection command, undone together.
    /// </summary>
    public class DeleteFiguresActionsList : ActionsList
    {
        public DeleteFiguresActionsList(IActionsList parentActionsList) : base(parentActionsList) { }
    }
}
