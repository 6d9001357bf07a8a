// TelredorEffect1 pixel shader (GLSL 1.10): the tiled diffuse texture lit by the ambient,
// directional diffuse and point-light values, with the cube map mixed in when enabled. Built
// with OPACITY defined, it is the see-through shader of the "Opacity" technique.
uniform vec4 uniforms_vec4[25];
uniform sampler2D DiffuseSampler;
uniform samplerCube CubeSampler;

varying vec2 vTexCoord;
varying vec3 vNormal;
varying vec3 vWorldPosition;

void main()
{
    vec4 lightDirection = uniforms_vec4[16];
    vec3 eyePosition = uniforms_vec4[19].xyz;
    vec4 ambientColor = uniforms_vec4[20];
    vec4 diffuseColor = uniforms_vec4[21];
    vec3 lightPosition = uniforms_vec4[22].xyz;
    float ambientIntensity = uniforms_vec4[23].x;
    float diffuseIntensity = uniforms_vec4[23].y;
    float lightPower = uniforms_vec4[23].z;
    float enableCubeMap = uniforms_vec4[23].w;

    vec3 normal = normalize(vNormal);
    float directional = max(dot(normal, normalize(lightDirection.xyz)), 0.0);
    vec3 toLight = lightPosition - vWorldPosition;
    float pointLight = max(dot(normal, normalize(toLight)), 0.0) * lightPower;

    vec4 texel = texture2D(DiffuseSampler, vTexCoord);
    vec3 light = ambientColor.rgb * ambientIntensity + diffuseColor.rgb * diffuseIntensity * (directional + pointLight);
    vec3 color = texel.rgb * light;
    if (enableCubeMap > 0.5)
    {
        vec3 reflected = reflect(normalize(vWorldPosition - eyePosition), normal);
        color = mix(color, textureCube(CubeSampler, reflected).rgb, 0.3);
    }
#ifdef OPACITY
    gl_FragColor = vec4(color, texel.a * 0.5);
#else
    gl_FragColor = vec4(color, texel.a);
#endif
}
