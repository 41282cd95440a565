// Stand-in for Rewired's controller classes (Rewired input package): no device is read, so no element is pressed and every
// axis reads 0.
namespace Rewired
{
    public struct ControllerPollingInfo
    {
        private readonly bool m_Success;

        public ControllerPollingInfo(bool success) { m_Success = success; }

        public bool success { get { return m_Success; } }
    }

    public abstract class Controller
    {
        public ControllerPollingInfo PollForFirstElement() { return new ControllerPollingInfo(false); }
    }

    public abstract class ControllerWithAxes : Controller
    {
        public float GetAxis(int axisIndex) { return 0f; }
    }

    public class Joystick : ControllerWithAxes
    {
    }

    public class Mouse : ControllerWithAxes
    {
    }

    public class Keyboard : Controller
    {
    }
}
