using System;
using Android.Webkit;
using ZALLELIX.Core;

namespace ZALLELIX.Android
{
    // 안드로이드와 자바 코드간의 상호작용을 위해 
    // 인터페이스를 상속
    public class JSInterface : Java.Lang.Object
    {
        // 자바스크립트 인터페이스로 외부에서 접근 가능하도록
        // 함수 정의
        [Java.Interop.Export]
        [JavascriptInterface]
        public void postMessage(string message)
        {
            // Every string the page posts goes unchanged to the shared core handler, which gets no
            // sender or page URL.
            WebApp.JSRequestHandler(message);
        }
    }
}
