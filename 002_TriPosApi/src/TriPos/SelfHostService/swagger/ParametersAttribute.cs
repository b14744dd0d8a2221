/*
 * Declares an attribute that carries parameter description data, such as name, data type, verb,
 * route, default, and required and multiplicity flags, as plain settable properties with no logic.
 */
namespace TriPos.SelfHostService.swagger
{
    public class ParametersAttribute : System.Attribute
    {
        public string Max { get; set; }
        public string DefaultParam { get; set; }
        public string Verb { get; set; }
        public string ParameterType { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string DataType { get; set; }
        public bool IsRequired { get; set; }
        public bool AllowMultiple { get; set; }
        public string Route { get; set; }
        public bool ExcludeInSchema { get; set; }
    }

}
