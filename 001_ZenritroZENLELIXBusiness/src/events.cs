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
}
