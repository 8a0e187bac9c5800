/// <summary>
/// Carries eleven public read-write string properties, with the constructor giving each one a
/// non-null starting value.
/// </summary>
public class Signal
{
    public string tag_id { get; set; }
    public string tag_type_id { get; set; }
    public string tag_type_name { get; set; }
    public string tag_long { get; set; }
    public string tag_cmd { get; set; }
    public string tag_db_name { get; set; }
    public string tag_addr { get; set; }
    public string tag_bit { get; set; }
    public string tag_value { get; set; }
    public string code { get; set; }
    public string message { get; set; }

    /// <summary>
    /// Sets every property except message to the literal text "null" and message to "NG", so reads
    /// and string operations on a new instance never meet a null reference until a caller assigns
    /// one.
    /// </summary>
    public Signal()
    {
        tag_id = "null";
        tag_type_id = "null";
        tag_type_name = "null";
        tag_long = "null";
        tag_cmd = "null";
        tag_db_name = "null";
        tag_addr = "null";
        tag_bit = "null";
        tag_value = "null";
        code = "null";
        message = "NG";
    }

}
