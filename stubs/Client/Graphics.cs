// Stand-in for the GraphicsNet library: the client of the display (stubs/Server on port 9387).
using VecNet;
using ControllerNet;

namespace GraphicsNet
{
    public class Graphics
    {
        Link link = new Link();

        public void Connect(string host, int port) => link.Connect(host, port);

        public void SetToRectangle(int id, Vec position, double width, double height, double angle, double lineWidth, int red, int green, int blue)
            => link.Call("SetToRectangle", id, position.x, position.y, width, height, angle, lineWidth, red, green, blue);
    }
}
