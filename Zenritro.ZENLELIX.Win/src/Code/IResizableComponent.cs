using System;

namespace Zenritro.ZENLELIX.Win.Code
{
    /// <summary>
    /// A control whose size follows the test form's answer area.
    /// </summary>
    public interface IResizableComponent
    {
        int Width { get; }

        int Height { get; }

        event EventHandler ComponentHeightUpdated;

        void ResizeWidth(int? width);

        void ResizeHeight(int? height);
    }
}
