/*
 * Wraps the Android Answers singleton, fetched once through its static getInstance on
 * construction, and logs each event by calling the given Java method name on it with the event's
 * Java object.
 */
using UnityEngine;

namespace Fabric.Answers.Internal
{
    class AnswersSharedInstanceJavaObject
    {
        private AndroidJavaObject javaObject;

        public AnswersSharedInstanceJavaObject() {
            AndroidJavaClass answersClass = new AndroidJavaClass("com.crashlytics.android.answers.Answers");
            javaObject = answersClass.CallStatic<AndroidJavaObject>("getInstance");
        }

        public void Log(string methodName, AnswersEventInstanceJavaObject eventInstance) {
            javaObject.Call(methodName, eventInstance.javaObject);
        }
    }
}
