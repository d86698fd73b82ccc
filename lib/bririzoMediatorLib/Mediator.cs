using System.Collections.Generic;

namespace bririzoMediatorLib
{
    /// <summary>
    /// Actions a project's mediator is asked to execute.
    /// </summary>
    public enum ProjMdtrActions
    {
        CREATE_DOC,
        OPEN_FORM,
        CommonMsrmtsFactoryGet,
        X2dMsrmtsFactoryGet,
        GetIMsrmntBase,
        SetOverlay,
        RotateDrawing,
        /// <summary>
        /// Shows the drawings form: the same action as OPEN_FORM.
        /// </summary>
        DrngNodesFormSHow = OPEN_FORM
    }

    /// <summary>
    /// Keeps the registered interfaces and passes each action to them in the order they were
    /// registered.
    /// </summary>
    public class MediatorBase
    {
        readonly List<MediatorIntfc> m_Intfcs = new List<MediatorIntfc>();

        public void RegisterIntfc(MediatorIntfc intfc)
        {
            if (!m_Intfcs.Contains(intfc)) m_Intfcs.Add(intfc);
        }

        /// <summary>
        /// The first non-null answer of the registered interfaces, or null when none answers.
        /// </summary>
        public object Exec(ProjMdtrActions action, object prms)
        {
            foreach (MediatorIntfc intfc in m_Intfcs.ToArray())
            {
                object res = intfc.IntfcExec(action, prms);
                if (res != null) return res;
            }
            return null;
        }
    }

    /// <summary>
    /// One participant of a mediator; it registers itself when created.
    /// </summary>
    public abstract class MediatorIntfc
    {
        protected MediatorBase m_Mediator;

        protected MediatorIntfc(MediatorBase mediatorBase)
        {
            m_Mediator = mediatorBase;
            m_Mediator.RegisterIntfc(this);
        }

        /// <summary>
        /// Null when this interface does not answer the action.
        /// </summary>
        public abstract object IntfcExec(ProjMdtrActions actionId, object prms);
    }
}
