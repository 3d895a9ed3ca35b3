/*
 * Base of the element state objects. Each state decides, through the virtual handlers, which state
 * an element moves to, and every handler does nothing unless a subclass overrides it. A transition
 * goes through ChangeState, which repaints the element with the new state only when the element
 * accepts the change. Freeze wraps the current state in an ElementFreezedState, and Defreeze
 * unwraps it. Refresh gives subclasses one way to restyle all path primitives of a shape.
 */
using System.Linq;
using Nevron.Diagram;
using Nevron.GraphicsCore;
using Owen.ExternalInterfaces;
using ProgramRelayFBD.DomainLayer.States;

namespace ProgramRelayFBD.States
{
    /// <summary>
    /// Базовый класс состояний элемента
    /// </summary>
    public abstract class BaseElementState
    {
        /// <summary>
        /// Обновление состояния элемента
        /// </summary>
        /// <param name="element">Элемент</param>
        public abstract void RefreshElement(Element element);

        /// <summary>
        /// Because the handlers are empty, an event that a state does not override leaves the
        /// element in its current state.
        /// </summary>
        public virtual void HandleSelect(Element element)
        {
        }
        public virtual void HandleSecondSelect(Element element)
        {
        }
        public virtual void HandleDeselect(Element element)
        {
        }
        public virtual void SetErrorState(Element element)
        {
        }

        public virtual void SetWarningState(Element element)
        {
        }

        public virtual void SetDefaultState(Element element)
        {
        }

        public virtual void TurnOnState(Element element)
        {
        }

        public virtual void TurnOffState(Element element)
        {
        }
        
        public virtual void SetFoundState(Element element)
        {
        }
        
        public virtual void SetLostState(Element element)
        {
        }

        /// <summary>
        /// Задать состояние заморозки для элемента
        /// </summary>
        public BaseElementState Freeze()
        {
            return new ElementFreezedState(this);
        }

        /// <summary>
        /// Снять состояние заморозки для элемента
        /// </summary>
        public BaseElementState Defreeze()
        {
            // Calling Defreeze on a state that is not an ElementFreezedState throws
            // InvalidOperationException instead of returning itself.
            var result = this as ElementFreezedState;
            if (!(this is ElementFreezedState))
                throw new System.InvalidOperationException();
            return result.Defreeze();
        }

        /// <summary>
        /// Сменить состояние элемента
        /// </summary>
        /// <param name="element">элемент</param>
        /// <param name="newState">новое состояние</param>
        protected static void ChangeState(Element element, BaseElementState newState)
        {
            // RefreshElement runs only when element.ChangeState returns true, so a refused change
            // repaints nothing.
            if (element.ChangeState(newState))
                newState.RefreshElement(element);
        }

        /// <summary>
        /// Обновить состояние элемента
        /// </summary>
        /// <param name="element">Элемент</param>
        /// <param name="fillStyle">Новый стиль заливки</param>
        /// <param name="strokeStyle">Новый стиль обводки</param>
        protected void Refresh(NCompositeShape element, NFillStyle fillStyle, NStrokeStyle strokeStyle)
        {
            var drawing = element.Drawing;
            // A shape that is not attached to a drawing is left unchanged.
            if (drawing == null)
                return;

            var serv = drawing.GetServiceOfType(typeof(ModifiedService)) as ModifiedService;
            if (serv != null)
            {
                // When the drawing has a ModifiedService, the style changes run inside its Pause
                // callback; otherwise the same loop runs directly below.
                serv.Pause(() =>
                {
                    // Only NPathPrimitive nodes get the styles; other primitives keep theirs.
                    foreach (var primitive in element.Primitives.Nodes.OfType<NPathPrimitive>())
                    {
                        NStyle.SetStrokeStyle(primitive, strokeStyle);
                        NStyle.SetFillStyle(primitive, fillStyle);
                    }
                });
            }
            else
            {
                foreach (var primitive in element.Primitives.Nodes.OfType<NPathPrimitive>())
                {
                    NStyle.SetStrokeStyle(primitive, strokeStyle);
                    NStyle.SetFillStyle(primitive, fillStyle);
                }
            }
        }
    }
}
