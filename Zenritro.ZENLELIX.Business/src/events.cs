using System;
using Zenritro.ZENLELIX.Business.ModelCP2;
using Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.Test;

namespace Zenritro.ZENLELIX.Business
{
    /// <summary>
    /// Delegát metody, která zachytává událost ukončení doby na zpracování testu.
    /// </summary>
    /// <param name="sender">Odesílatel události.</param>
    /// <param name="e">Informace o události</param>
    public delegate void TestExpiredDelegate(object sender, TestExpiredEventArgs e);

    /// <summary>
    /// Delegát metody, která zachytává událost ukončení doby na zpracování testletu.
    /// </summary>
    /// <param name="sender">Odesílatel události.</param>
    /// <param name="e">Informace o události</param>
    public delegate void TestletExpiredDelegate(object sender, TestletExpiredEventArgs e);

    /// <summary>
    /// Delegát metody, která zachytává událost otevření testletu.
    /// </summary>
    /// <param name="sender">Odesílatel události.</param>
    /// <param name="e">Informace o události</param>
    public delegate void TestletOpenedDelegate(object sender, TestletOpenedEventArgs e);

    /// <summary>
    /// Delegát metody, která zachytává událost ukončení testletu, kdy uživatel provedl odevzdání testletu.
    /// </summary>
    /// <param name="sender">Odesílatel události.</param>
    /// <param name="e">Informace o události</param>
    public delegate void TestletEndedDelegate(object sender, TestletEndedEventArgs e);

    /// <summary>
    /// The time of the test is over.
    /// </summary>
    public class TestExpiredEventArgs : EventArgs
    {
        public static new readonly TestExpiredEventArgs Empty = new TestExpiredEventArgs();
    }

    /// <summary>
    /// The time of the current testlet is over.
    /// </summary>
    public class TestletExpiredEventArgs : EventArgs
    {
        public static new readonly TestletExpiredEventArgs Empty = new TestletExpiredEventArgs();
    }

    /// <summary>
    /// A testlet was opened.
    /// </summary>
    public class TestletOpenedEventArgs : TestletEventArgs
    {
        public TestletOpenedEventArgs(Testlet testlet) : base(testlet)
        {
        }
    }

    /// <summary>
    /// The user handed in a testlet.
    /// </summary>
    public class TestletEndedEventArgs : TestletEventArgs
    {
        public TestletEndedEventArgs(Testlet testlet) : base(testlet)
        {
        }
    }
}
