/*
 * Holds a sign's images. SignImageNames gives one name per image, preferring CapturedImageName and
 * falling back to PmsThumbnailName when that is null.
 */
using System.Collections.Generic;
using System.Linq;
using Compass.SpeedLimit.Core.Entities.RefEntities;

namespace Compass.SpeedLimit.Droid.Core.Sign.Model
{
    public class SignPicture
    {
        public SignPicture()
        {
            SignImages = new List<SignImage>();
        }
        public List<SignImage> SignImages { get; set; }

        public List<string> SignImageNames => SignImages.Select(p => p.CapturedImageName ?? p.PmsThumbnailName).ToList();
    }
}
