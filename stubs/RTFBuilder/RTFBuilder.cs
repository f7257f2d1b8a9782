// Stand-in for the RTF builder source library (not served by any registry): the builder that callers create;
// all of its work is in RTFBuilderbase.
namespace RTF
{
    public class RTFBuilder : RTFBuilderbase
    {
    }
}
