using System;

namespace Zenritro.ZENLELIX.Business.ModelCP1 {

    /// <summary>
    /// Rozhraní objektu s unikátním identifikátorem.
    /// </summary>
    public interface IUniqueIdentifiedObject {

        /// <summary>
        /// Unikátní identifikátor.
        /// </summary>
        Guid Guid { get; set; }

    }
}

namespace Zenritro.ZENLELIX.Business.ModelCP2 {

    /// <summary>
    /// Rozhraní objektu s unikátním identifikátorem.
    /// </summary>
    public interface IUniqueIdentifiedObject {

        /// <summary>
        /// Unikátní identifikátor.
        /// </summary>
        Guid Guid { get; set; }

    }
}
