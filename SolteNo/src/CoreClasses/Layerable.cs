/*
 * Stores four layer-name settings in one string dictionary, each keyed by its property's own name.
 * The values can be read one at a time through the properties or all together through the exposed
 * dictionary. Getters return an empty string for a missing key, and setters add or overwrite the
 * entry.
 */
using System.Collections.Generic;

namespace SolteNo.CoreClasses
{
    public class Layerable
    {
        /// <summary>
        /// Backing store shared by all four properties; an entry added through LayerNames under
        /// "TextLayerName" is what TextLayerName returns.
        /// </summary>
        private Dictionary<string, string> _layerNames;

        public Layerable()
        {
            _layerNames = new Dictionary<string, string>();
        }

        /// <summary>
        /// Returns the same dictionary instance, so edits made through it and through the
        /// properties see each other.
        /// </summary>
        public Dictionary<string, string> LayerNames { get { return _layerNames; } }

        public string ObjectsLayerName
        {
            get
            {
                // A missing key gives "", so an unset name reads the same as one set to "".
                if (_layerNames.ContainsKey("ObjectsLayerName"))
                    return _layerNames["ObjectsLayerName"];
                else return "";
            }
            set
            {
                // Assigning through the indexer when the key exists avoids the exception Add
                // throws on a duplicate key.
                if (_layerNames.ContainsKey("ObjectsLayerName"))
                    _layerNames["ObjectsLayerName"] = value;
                else _layerNames.Add("ObjectsLayerName", value);
            }
        }

        public string TextLayerName
        {
            get
            {
                if (_layerNames.ContainsKey("TextLayerName"))
                    return _layerNames["TextLayerName"];
                else return "";
            }
            set
            {
                if (_layerNames.ContainsKey("TextLayerName"))
                    _layerNames["TextLayerName"] = value;
                else _layerNames.Add("TextLayerName", value);
            }
        }

        public string NumberLayerName
        {
            get
            {
                if (_layerNames.ContainsKey("NumberLayerName"))
                    return _layerNames["NumberLayerName"];
                else return "";
            }
            set
            {
                if (_layerNames.ContainsKey("NumberLayerName"))
                    _layerNames["NumberLayerName"] = value;
                else _layerNames.Add("NumberLayerName", value);
            }
        }

        /// <summary>
        /// Uses the same get-or-empty and add-or-overwrite pattern under the key
        /// "ElevationLayerName".
        /// </summary>
        public string ElevationLayerName
        {
            get
            {
                if (_layerNames.ContainsKey("ElevationLayerName"))
                    return _layerNames["ElevationLayerName"];
                else return "";
            }
            set
            {
                if (_layerNames.ContainsKey("ElevationLayerName"))
                    _layerNames["ElevationLayerName"] = value;
                else _layerNames.Add("ElevationLayerName", value);
            }
        }
    }
}
