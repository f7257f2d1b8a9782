using MIREVEX.BaseDAL.HistoryManager;

namespace MIREVEX.BaseModule.Common
{
    /// <summary>
    /// Describes one field that the information panel can show: the name of its column in the session or study
    /// table, whether sessions and studies have it, whether the user may edit it, the history list its values are
    /// picked from (if any) and the pattern an edited value must match (if any).
    /// </summary>
    public class InformationPanelHeader
    {
        #region Constructors

        public InformationPanelHeader(bool inSession, bool inStudy, bool isEditable, string fieldName)
            : this(inSession, inStudy, isEditable, fieldName, null, null)
        {
        }

        public InformationPanelHeader(bool inSession, bool inStudy, bool isEditable, string fieldName, HistoryMapping fieldMapping)
            : this(inSession, inStudy, isEditable, fieldName, fieldMapping, null)
        {
        }

        public InformationPanelHeader(bool inSession, bool inStudy, bool isEditable, string fieldName, HistoryMapping fieldMapping, string validationRegex)
        {
            InSession = inSession;
            InStudy = inStudy;
            IsEditable = isEditable;
            FieldName = fieldName;
            FieldMapping = fieldMapping;
            ValidationRegex = validationRegex;
        }

        /// <summary>
        /// A copy of a header, for one panel (its PanelInfo is its own).
        /// </summary>
        public InformationPanelHeader(InformationPanelHeader copyFrom)
            : this(copyFrom.InSession, copyFrom.InStudy, copyFrom.IsEditable, copyFrom.FieldName, copyFrom.FieldMapping, copyFrom.ValidationRegex)
        {
        }

        #endregion

        #region Properties

        public bool InSession { get; private set; }
        public bool InStudy { get; private set; }
        public bool IsEditable { get; private set; }
        public string FieldName { get; private set; }
        public HistoryMapping FieldMapping { get; private set; }
        public string ValidationRegex { get; private set; }

        /// <summary>
        /// The panel that shows the field.
        /// </summary>
        public PanelInformation PanelInfo { get; set; }

        #endregion
    }
}
