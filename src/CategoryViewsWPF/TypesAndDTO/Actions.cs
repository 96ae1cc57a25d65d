/*
 * Holds one recorded category action: its kind, the media item's ID, the check state, and the new
 * and previous names.
 */
namespace FTM.Shared.Controls.CategoryViewsWPF.TypesAndDTO
{
    public class Actions
    {
        public int Index { get; set; }
        public int MediaID { get; set; }
        public string Name { get; set; }
        public string PrevName { get; set; }
        public bool? CheckState { get; set; }
        public ActionTypes Type { get; set; }

        /// <summary>
        /// PrevName is empty, not null, when oldName is omitted; Index is not set here and stays
        /// zero.
        /// </summary>
        public Actions(ActionTypes type, int mediaID, bool? checkState, string name, string oldName = "")
        {
            Type = type;
            Name = name;
            PrevName = oldName;
            MediaID = mediaID;
            CheckState = checkState;
        }
    }
}
