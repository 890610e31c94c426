// Stand-in for the ControllerNet library: the robot's client of the simulation server
// (stubs/Server on port 9386).
using VecNet;

namespace ControllerNet
{
    public class Controller
    {
        Link link = new Link();

        public void Connect(string host, int port) => link.Connect(host, port);

        public void GetPlayingFieldSize(ref double width, ref double height)
        {
            double[] size = link.Numbers("GetPlayingFieldSize");
            width = size[0];
            height = size[1];
        }

        public int CreateRobot() => (int)link.Numbers("CreateRobot")[0];

        public void SetName(string name) => link.Call("SetName", name);

        public void SetOwner(string owner) => link.Call("SetOwner", owner);

        public void SetColour(int red, int green, int blue) => link.Call("SetColour", red, green, blue);

        public double GetMoney() => link.Numbers("GetMoney")[0];

        public void PurchaseEngine(double power, double maxSpeed) => link.Call("PurchaseEngine", power, maxSpeed);

        public void PurchaseSensor(double range, double arc, double rate) => link.Call("PurchaseSensor", range, arc, rate);

        public void PurchaseBattery(double capacity) => link.Call("PurchaseBattery", capacity);

        public void PurchaseTurret(double arc, double rate) => link.Call("PurchaseTurret", arc, rate);

        public void PurchaseWeapon(double power, double range, double rate, double spread) => link.Call("PurchaseWeapon", power, range, rate, spread);

        public void PurchaseSolarPanel(double area) => link.Call("PurchaseSolarPanel", area);

        public void EnterSimulation() => link.Call("EnterSimulation");

        public Vec GetPosition()
        {
            double[] position = link.Numbers("GetPosition");
            return new Vec(position[0], position[1]);
        }

        public double GetOrientation() => link.Numbers("GetOrientation")[0];

        public void SetDesiredOrientation(double orientation) => link.Call("SetDesiredOrientation", orientation);

        public void SetThrottle(double throttle) => link.Call("SetThrottle", throttle);

        public void FireWeapon() => link.Call("FireWeapon");

        public double GetHealth() => link.Numbers("GetHealth")[0];

        public void GetKiller(ref int id, ref string owner, ref string name)
        {
            string[] killer = link.Call("GetKiller");
            id = int.Parse(killer[0]);
            owner = killer[1];
            name = killer[2];
        }
    }
}
