/*
 * Packet types, internal to the assembly because no access modifier is given.
 */
namespace PRIDALIN.ArenaStars
{
	enum ePacketTypes
	{
		PACKET_TYPE_GAMEUPDATE = 0,
	}
}
