/*
 * Persistent named record of a mobile screen's dpi, width and height. The class is serialized as a
 * node, and each of the three integers as an attribute in the Test serialization format.
 */
using Zenritro.ZENLELIX.Business.ModelCP2.Attributes;
using Zenritro.ZENLELIX.Business.ModelCP2.Serialization;

namespace Zenritro.ZENLELIX.Business.ModelCP2
{
    [SerializeClassToNode]
    public class MobileResolution: PersistentNamedObject
    {
        private int _dpi;

        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        public int Dpi
        {
            get { return _dpi; }
            set { _dpi = value; }
        }

        private int _width;

        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }

        private int _height;

        [SerializeToAttribute(ReflectionSerializationFormat.Test)]
        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }
    }
}
