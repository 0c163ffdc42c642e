/*
 * Keeps an Image in a private property and exposes nothing else.
 */
using CYNOTEC.TPS.Common.Model.API;

namespace CTTableAP.Models
{
    public class CTModel
    {
        private Image _img { get; set; }

        public CTModel(Image img)
        {
            _img = img;
        }
    }
}
