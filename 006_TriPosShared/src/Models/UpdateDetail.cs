/*
 * Pairs an update type with its data, carried as a string.
 */
using TriPos.Shared.Common;

namespace TriPos.Shared.Models
{
    public class UpdateDetail
    {
        public UpdateType UpdateType { get; set; }
        public string UpdateData { get; set; }
    }
}
