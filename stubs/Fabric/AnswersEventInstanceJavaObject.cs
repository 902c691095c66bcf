// Stand-in for the Fabric Answers plugin: the Java event object type (type only; nothing creates one).
using UnityEngine;

namespace Fabric.Answers.Internal
{
    class AnswersEventInstanceJavaObject
    {
        public AndroidJavaObject javaObject;
    }
}
