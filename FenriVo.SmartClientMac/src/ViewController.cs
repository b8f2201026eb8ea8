/*
 * Plain view controller registered with the Objective-C runtime as ViewController. Its overrides
 * only defer to the base class, and its outlet release method is empty.
 */
using AppKit;
using Foundation;
using ObjCRuntime;

namespace FenriVo.SmartClientMac;

[Register("ViewController")]
public class ViewController : NSViewController
{
    public ViewController(NativeHandle handle) : base(handle)
    {
    }

    public override void ViewDidLoad()
    {
        base.ViewDidLoad();
    }

    public override NSObject RepresentedObject
    {
        get => base.RepresentedObject;
        set => base.RepresentedObject = value;
    }

    private void ReleaseDesignerOutlets()
    {
    }
}
