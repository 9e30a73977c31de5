/*
 * Lists HTTP request methods as enum values, starting with GET at zero.
 */
namespace LiveLink.BL;

public enum CurlMethod
{
	GET,
	POST,
	PUT,
	DELETE,
	PATCH,
	HEAD
};
