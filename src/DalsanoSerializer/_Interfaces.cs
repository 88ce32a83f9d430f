/*
 * Declares how objects write themselves to a VIOSSaver and read from a VIOSLoader, plus an access
 * mode and delegates for custom savers and loaders.
 */
namespace ZalviTo.DalsanoSerializer
{
    using System;

    public interface IObjectSaving
    {
        byte[] WriteObjectBytes(VIOSSaver os);

        object ReadObjectBytes(VIOSLoader ol);
    }

    [Serializable]
    public enum ObjectAccess : byte
    {
        Direct,
        Random
    }

    public delegate object OwnObjectLoader(VIOSLoader ol);

    public delegate void OwnObjectSaver(VIOSSaver os, object obj);
}
