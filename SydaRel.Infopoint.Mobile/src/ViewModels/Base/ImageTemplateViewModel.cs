/*
 * Holds one image as a displayable ImageSource together with its raw bytes. The constructor sets
 * both, and the two are not linked afterwards.
 */
namespace SydaRel.Infopoint.Mobile.ViewModels.Base
{
    using Xamarin.Forms;

    public class ImageTemplateViewModel
    {
        public byte[] ImageBytes { get; set; }

        public ImageSource Image { get; set; }

        public ImageTemplateViewModel(ImageSource image,
            byte[] imageBytes)
        {
            ImageBytes = imageBytes;
            Image = image;
        }
    }
}
