namespace Properties {
    using System.Diagnostics;

    [DebuggerNonUserCode]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager e = new global::System.Resources.ResourceManager("Properties.Resources", typeof(Resources).Assembly);
                    Resources.resourceMan = e;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        internal static System.Drawing.Bitmap _32customer {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7214), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap _32operator {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7240), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap accept {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7266), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap agent {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7282), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap agent_add {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7296), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap agent_chat {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7318), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap agent_delete {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7342), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap agent_edit {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7370), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Icon ap {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7394), resourceCulture);
                return ((System.Drawing.Icon)(e));
            }
        }
        internal static System.Drawing.Bitmap away {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7402), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap baner {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7414), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap bold {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7428), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap cannedImg {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7440), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap cannedmsg {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7462), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap cannedurl {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7484), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap cleanup {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7506), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap client {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7524), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap clock {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7540), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap close {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7554), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap color {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7568), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap connect2 {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7582), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap contact {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7602), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap copy {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7620), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap customer {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7632), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap cut {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7652), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap delete {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7662), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap down {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7678), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap emotion {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7690), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap exit {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7708), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap feedback {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7720), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap font {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7740), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap fontcolor {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7752), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap group {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7774), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap group_add {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7788), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap group_delete {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7810), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap group_edit {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7838), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap help {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7862), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap history {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7874), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap icon_disconnect {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7892), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap icon_file {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7926), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap icon_ignore {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7948), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap icon_members {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(7974), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap icon_members1 {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8002), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap icon_operator {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8032), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap im_away {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8062), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap im_blocked {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8080), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap im_blocked_busy {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8104), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap im_offline {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8138), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap im_online {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8162), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap insertDate {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8184), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap invite {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8208), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap italic {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8224), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap keyboard {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8240), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap link {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8260), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap mail {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8272), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap managers_default {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8284), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap message {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8320), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap note {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8338), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap nudge {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8350), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap option {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8364), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap Organize {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8380), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap paste {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8400), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap profile {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8414), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap pushURL {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8432), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap QQ截图20140210184525 {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8450), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap QQ截图20140210184621 {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8490), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap read {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8530), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap redo {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8542), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap refresh {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8554), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap removeformat {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8572), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap save {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8600), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap search {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8612), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap sendmenu {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8628), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap server {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8648), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap smalllink {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8664), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap smallnote {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8686), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap sound_on {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8708), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap specialchar {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8728), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap spell {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8754), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap strikethrough {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8768), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap subscript {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8798), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap superscript {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8820), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap Transcripts {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8846), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap transfer {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8872), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap underline {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8892), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap undo {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8914), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap up {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8926), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
        internal static System.Drawing.Bitmap users {
            get {
                object e = ResourceManager.GetObject(AppResources.ResourceStrings.GetString(8934), resourceCulture);
                return ((System.Drawing.Bitmap)(e));
            }
        }
    }
}
