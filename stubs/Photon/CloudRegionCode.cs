// Stand-in for Photon PUN 1.x CloudRegionCode: the Photon Cloud regions; none means a self-hosted server.
public enum CloudRegionCode
{
    eu,
    us,
    asia,
    jp,
    none,
    au,
    usw,
    sa,
    cae,
    kr,
    @in,
    ru,
    rue
}
