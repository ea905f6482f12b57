# Builds the program, the stand-in D2XX library (stubs/) and the help file into bin/;
# `make check` builds all of it and runs the tests.

all: bin/libftd2xx.so bin/V5009CM.chm
	dotnet build src/V5009CM.csproj

bin/libftd2xx.so: stubs/ftd2xx_stub.c
	mkdir -p bin
	gcc -shared -fPIC -O2 -Wall -o $@ $<

bin/V5009CM.chm: help/V5009CM.hhp help/V5009CM.html
	mkdir -p bin
	cd help && chmcmd V5009CM.hhp
	mv help/V5009CM.chm bin/

check: all
	LD_LIBRARY_PATH=$(CURDIR)/bin xvfb-run -a dotnet test tests/V5009CM.Tests.csproj

.PHONY: all check
