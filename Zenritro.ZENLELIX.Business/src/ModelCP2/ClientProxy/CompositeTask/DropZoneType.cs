/*
 * Two drop zone layouts, SingleRow and Split, taking the default values 0 and 1.
 */
namespace Zenritro.ZENLELIX.Business.ModelCP2.ClientProxy.CompositeTask {
    public enum DropZoneType {
        SingleRow,
        Split
    }
}
