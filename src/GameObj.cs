using Newtonsoft.Json;

namespace Combo_Calculator
{
    /// <summary>
    /// One entry of a level JSON file; the "object" key maps to id, and only position, rotation,
    /// attr1, attr2 and id are read by the parser.
    /// </summary>
    class GameObj
    {
        [JsonProperty("object")]
        public int id { get; set; }
        public Vector3 rotation { get; set; }
        public Vector3 position { get; set; }
        public float attr1 { get; set; }
        public float attr2 { get; set; }
        public float attr3 { get; set; }
        
    }
}
