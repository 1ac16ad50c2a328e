uniform vec4 posFixup;
uniform vec4 World[4];
uniform vec4 View[4];
uniform vec4 Projection[4];
attribute vec4 position0;
attribute vec4 texcoord0;
varying vec4 band;

void main()
{
    gl_Position = position0 * mat4(World[0], World[1], World[2], World[3])
        * mat4(View[0], View[1], View[2], View[3])
        * mat4(Projection[0], Projection[1], Projection[2], Projection[3]);
    band = texcoord0;
    gl_Position.y *= posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
