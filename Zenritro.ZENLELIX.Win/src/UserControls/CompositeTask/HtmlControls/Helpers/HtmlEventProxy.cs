using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Zenritro.ZENLELIX.Win.UserControls.CompositeTask.HtmlControls.Helpers
{
    /// <summary>
    /// Calls a handler when an event of a DOM element of the browser's document fires: the element calls
    /// the proxy's default member, attached with the element's attachEvent.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class HtmlEventProxy
    {
        private readonly object _htmlElement;
        private readonly EventHandler _handler;

        private HtmlEventProxy(object htmlElement, EventHandler handler)
        {
            _htmlElement = htmlElement;
            _handler = handler;
        }

        /// <summary>
        /// Attaches the handler to the event (given without its "on") of the element.
        /// </summary>
        public static HtmlEventProxy Create(string eventName, object htmlElement, EventHandler handler)
        {
            var proxy = new HtmlEventProxy(htmlElement, handler);
            htmlElement.GetType().InvokeMember("attachEvent", BindingFlags.InvokeMethod, null, htmlElement, new object[] { "on" + eventName, proxy });
            return proxy;
        }

        [DispId(0)]
        public void HandleEvent()
        {
            _handler(_htmlElement, EventArgs.Empty);
        }
    }
}
