// TelredorEffect1 vertex shader (GLSL 1.10). The registers of uniforms_vec4 are laid out in
// TelredorEffect1.fxspec; a matrix takes four registers, one per column.
uniform vec4 uniforms_vec4[25];
uniform vec4 posFixup;

attribute vec4 inPosition;
attribute vec4 inNormal;
attribute vec4 inTexCoord;

varying vec2 vTexCoord;
varying vec3 vNormal;
varying vec3 vWorldPosition;

void main()
{
    mat4 wvp = mat4(uniforms_vec4[0], uniforms_vec4[1], uniforms_vec4[2], uniforms_vec4[3]);
    mat4 world = mat4(uniforms_vec4[4], uniforms_vec4[5], uniforms_vec4[6], uniforms_vec4[7]);
    vec4 position = vec4(inPosition.xyz, 1.0);

    gl_Position = position * wvp;
    vWorldPosition = (position * world).xyz;
    vNormal = (vec4(inNormal.xyz, 0.0) * world).xyz;
    vTexCoord = inTexCoord.xy * uniforms_vec4[24].xy;

    // MonoGame's fix-up: flip for render targets, and D3D clip depth [0, w] to GL's [-w, w].
    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
