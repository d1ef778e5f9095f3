/* Stand-in for the game's native library WorchaNUtils: en_value_uint / de_value_uint, a reversible mix of a 32-bit
   value with the holder's key (MemShuffle keeps each value only in this encoded form). */
#include <stdint.h>

static uint32_t rotl(uint32_t v, unsigned n) { n &= 31; return n ? (v << n) | (v >> (32 - n)) : v; }
static uint32_t rotr(uint32_t v, unsigned n) { n &= 31; return n ? (v >> n) | (v << (32 - n)) : v; }

uint32_t en_value_uint(uint32_t value, uint32_t key)
{
	return rotl(value ^ key, key >> 27) + key;
}

uint32_t de_value_uint(uint32_t value, uint32_t key)
{
	return rotr(value - key, key >> 27) ^ key;
}
