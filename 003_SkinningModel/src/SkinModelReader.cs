/*
 * Content reader for SkinModel that hands the whole ContentReader to the SkinModel constructor,
 * leaving any reading of the asset to that constructor.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace SkinningModel
{
    public class SkinModelReader : ContentTypeReader<SkinModel>
    {
        protected override SkinModel Read(ContentReader input, SkinModel existingInstance)
        {
            return new SkinModel(input);
        }
    }
}
